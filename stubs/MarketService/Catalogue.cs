// Stand-in for the store web service of 018 branolix.Market, whose address and protocol are not
// in the code: it hands the market its catalogue channel in the shape the market's converters
// read (description/text[@language]; package elements with value = Native, HTML, Mix or
// MixDesktop and applicationId, packageVersion, price[@currencySymbol], iconList, ...). The
// store's packages are the vendor's, so the channel lists none, and nothing is ever paid.
using System.Xml;

namespace MarketService
{
    public static class Catalogue
    {
        public static XmlElement GetChannel()
        {
            var document = new XmlDocument();
            document.LoadXml("<channel><description /></channel>");
            return document.DocumentElement;
        }
    }
}
