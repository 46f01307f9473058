/*
 * Tests the static Serialize helpers and Utility's password encryption, using a small ListDomain
 * built by Sample that holds one DomainOnline with one Resource. Sample and AssertSample are a
 * pair, so a change to one must be matched in the other. Each round trip, by file and by in-memory
 * string, is checked by AssertSample.
 */
using System.IO;
using Serialize;
using Xunit;

namespace CMPrepare.Tests
{
    public class SerializeTests
    {
        static ListDomain Sample()
        {
            var domain = new DomainOnline { DomainName = "contoso.com", UserId = "admin@contoso.com", CustomerId = 7 };
            domain.Resources.Add(new Resource { DisplayName = "Ann Lee", Upn = "ann@contoso.com", Enabled = true });
            var list = new ListDomain { CmType = ContactsManagerType.OnPrimAndOnline, IsSuccess = true };
            list.ListOnlineDomains.Add(domain);
            return list;
        }

        static void AssertSample(ListDomain read)
        {
            Assert.Equal(ContactsManagerType.OnPrimAndOnline, read.CmType);
            var domain = Assert.Single(read.ListOnlineDomains);
            Assert.Equal("contoso.com", domain.DomainName);
            Assert.Equal(7, domain.CustomerId);
            var resource = Assert.Single(domain.Resources);
            Assert.Equal("ann@contoso.com", resource.Upn);
            Assert.True(resource.Enabled);
        }

        [Fact]
        public void ObjectGoesToFileAndStringAndBack()
        {
            string error;
            var path = Path.GetTempFileName();
            Assert.True(Serialize.Serialize.SerializeObjectToXml(path, Sample(), out error));
            // On success the error out-parameter is an empty string, not null.
            Assert.Equal(string.Empty, error);
            AssertSample((ListDomain)Serialize.Serialize.DeserializeXmlToObject(path, typeof(ListDomain), out error));

            var xml = Serialize.Serialize.SerializeMemoryObjectToXml(Sample(), out error);
            Assert.Contains("<DomainName>contoso.com</DomainName>", xml);
            // The string form starts with the XML declaration, and the ordinal comparison keeps
            // culture rules out of this prefix check.
            Assert.StartsWith("<?xml", xml, System.StringComparison.Ordinal);
            AssertSample((ListDomain)Serialize.Serialize.DeserializeMemoryXmlToObject(xml, typeof(ListDomain), out error));
        }

        [Fact]
        public void BadPathOrXmlGivesErrorText()
        {
            string error;
            // Because the folder doesn't exist, writing fails, and reading fails with null and the
            // full path in the error; the assertions match the helpers' exact wording.
            var missing = Path.Combine(Path.GetTempPath(), "no-such-folder", "domains.xml");
            Assert.False(Serialize.Serialize.SerializeObjectToXml(missing, Sample(), out error));
            Assert.Contains("Faild to serialize", error);
            Assert.Null(Serialize.Serialize.DeserializeXmlToObject(missing, typeof(ListDomain), out error));
            Assert.Contains(missing, error);
            // An unclosed root element can't be parsed, so the result is null with an error text.
            Assert.Null(Serialize.Serialize.DeserializeMemoryXmlToObject("<ListDomain>", typeof(ListDomain), out error));
            Assert.Contains("Faild to deserialize", error);
        }

        [Fact]
        public void EncryptThenDecryptGivesPasswordBack()
        {
            // The non-ASCII character checks that text encoding survives the round trip; apart
            // from differing from the plain text, the cipher's form isn't checked.
            var cipher = Utility.Encrypt("P@ssw0rd é");
            Assert.NotEqual("P@ssw0rd é", cipher);
            Assert.Equal("P@ssw0rd é", Utility.Decrypt(cipher));
        }
    }
}
