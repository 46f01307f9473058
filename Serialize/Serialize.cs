using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Serialize {
    public enum ContactsManagerType {
        /// <summary>
        /// Contact sync with a local [default outlook engine] no web access
        /// </summary>
        OnPrimeOnly = 0,

        /// <summary>
        /// All data sync with a remote and web connection is required.
        /// </summary>
        OnlineOnly = 1,

        /// <summary>
        /// Publish to Remote and sync with a local [default outlook engine] with web access
        /// </summary>
        OnPrimAndOnline = 2
    }

    /// <summary>
    /// Static class to perform serialization process.
    /// </summary>
    public static class Serialize {
        /// <summary>
        /// The public method to serialize and object to file path.
        /// </summary>
        /// <param name="filePath">The field to serialize object into</param>
        /// <param name="item">The object to serialize. Accept all types of objects</param>
        /// <param name="errorMessage">The Out parameter to get error message.</param>
        /// <returns>Return boolen true if item serialized, otherwise returns ex. message in errorMessage "false".</returns>
        public static bool SerializeObjectToXml(string filePath, object item, out string errorMessage) {
            try {
                Type objectType = item.GetType();
                XmlSerializer mySerializer = new XmlSerializer(objectType);

                // Open the file for writing.
                // Serialize the object and close the file.
                // NOTE: Prefer make a using for 'StreamWriter' because if didn't closed "Serialization error" will occour.
                using (StreamWriter fStream = new StreamWriter(filePath)) {
                    mySerializer.Serialize(fStream.BaseStream, item);
                    errorMessage = string.Empty;
                    return true;
                }
            } catch (Exception ex) {
                errorMessage = "Serialize-SerializeObjectToXml(): Faild to serialize:=> " + item +
                                " from path:\n" + filePath + "\n" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The public method to deserialize Xml object to local object
        /// </summary>
        /// <param name="filePath">Path for Xml file to be deserialized.</param>
        /// <param name="objectType">The type of object to deseralize Xml file to.</param>
        /// <param name="errorMessage">The Out parameter to get error message.</param>
        /// <returns>Return deserialized object, otherwise returns ex. message in errorMessage "null".</returns>
        public static object DeserializeXmlToObject(string filePath, Type objectType, out string errorMessage) {
            try {
                if (string.IsNullOrEmpty(filePath)) {
                    errorMessage = string.Empty;
                    return null;
                }
                XmlSerializer mySerializer = new XmlSerializer(objectType);
                // To read the file, create a FileStream.
                // NOTE: Prefer make a using for 'StreamReader' because if didn't closed "Serialization error" will occour.
                using (StreamReader fStream = new StreamReader(filePath)) {
                    errorMessage = string.Empty;
                    return mySerializer.Deserialize(fStream);
                }
            } catch (Exception ex) {
                errorMessage = "Serialize-DeserializeXmlToObject(): Faild to deserialize:=> " + objectType +
                                " from path:\n" + filePath + "\n" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The public method to serialize and object to xml object
        /// </summary>
        /// <param name="item">The object to serialize. Accept all types of objects</param>
        /// <param name="errorMessage">The Out parameter to get error message.</param>
        /// <returns>Return Xml string of the serialized object, otherwise returns ex. message in errorMessage "null".</returns>
        public static string SerializeMemoryObjectToXml(object item, out string errorMessage) {
            try {
                Type objectType = item.GetType();
                XmlSerializer mySerializer = new XmlSerializer(objectType);
                MemoryStream mStream = new MemoryStream();
                using (XmlTextWriter writer = new XmlTextWriter(mStream, new UTF8Encoding(false)) { Formatting = Formatting.Indented }) {
                    mySerializer.Serialize(writer, item);
                    string xmlText = new UTF8Encoding().GetString(mStream.ToArray());
                    mStream.Dispose();
                    errorMessage = string.Empty;
                    return xmlText;
                }
            } catch (Exception ex) {
                errorMessage = "Serialize-SerializeMemoryObjectToXml(): Faild to serialize:=> " + item + "\n" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The public method to deserialize Xml memory object to local object
        /// </summary>
        /// <param name="xmlText">Xml string in-memory to be deserialized.</param>
        /// <param name="objectType">The type of object to deseralize Xml file to.</param>
        /// <param name="errorMessage">The Out parameter to get error message.</param>
        /// <returns>Return deserialized object, otherwise returns ex. message in errorMessage "null".</returns>
        public static object DeserializeMemoryXmlToObject(string xmlText, Type objectType, out string errorMessage) {
            try {
                if (string.IsNullOrEmpty(xmlText)) {
                    errorMessage = string.Empty;
                    return null;
                }
                XmlSerializer mySerializer = new XmlSerializer(objectType);
                MemoryStream mStream = new MemoryStream(new UTF8Encoding().GetBytes(xmlText));
                using (mStream) {
                    errorMessage = string.Empty;
                    return mySerializer.Deserialize(mStream);
                }
            } catch (Exception ex) {
                errorMessage = "Serialize-DeserializeMemoryXmlToObject(): Faild to deserialize:=> " + objectType +
                                " from text:\n" + xmlText + "\n" + ex.Message;
                return null;
            }
        }
    }
}
