/*
 * Example of the Serialize library: saves the domain given on the command line to an XML file,
 * reads it back, prints it as XML text, then encrypts and decrypts the password.
 * Usage: SerializeExample.exe <file.xml> <domain> <user> <password>
 */
using System;
using Serialize;

namespace SerializeExample
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: SerializeExample.exe <file.xml> <domain> <user> <password>");
                return 2;
            }
            var list = new ListDomain { CmType = ContactsManagerType.OnlineOnly, IsSuccess = true };
            list.ListOnlineDomains.Add(new DomainOnline { DomainName = args[1], UserId = args[2], Password = Utility.Encrypt(args[3]) });
            string error;
            if (!Serialize.Serialize.SerializeObjectToXml(args[0], list, out error))
            {
                Console.WriteLine(error);
                return 1;
            }
            var read = (ListDomain)Serialize.Serialize.DeserializeXmlToObject(args[0], typeof(ListDomain), out error);
            Console.WriteLine(Serialize.Serialize.SerializeMemoryObjectToXml(read, out error));
            Console.WriteLine("Encrypted password: " + read.ListOnlineDomains[0].Password);
            Console.WriteLine("Decrypted password: " + Utility.Decrypt(read.ListOnlineDomains[0].Password));
            return 0;
        }
    }
}
