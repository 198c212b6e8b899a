/*
 * Declares how a path yields a sequence of XML log elements.
 */
namespace Garlario.IoT.Client.Parser.Contracts
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    public interface ILogElementExtractor
    {
        IEnumerable<XElement> GetLogElements(string path);
    }
}
