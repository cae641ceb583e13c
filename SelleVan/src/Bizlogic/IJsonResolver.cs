/*
 * Contract for two string-returning parsers, each taking a URL.
 */
namespace SelleVan.Bizlogic
{
    interface IJsonResolver
    {
        string ParseJson(string url);
        string ParseJsonXml(string url);
    }
}
