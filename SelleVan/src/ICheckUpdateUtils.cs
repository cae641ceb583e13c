/*
 * Internal helper contract for locating update sources: a map configuration URI, an update URI
 * derived from it, and resolving that URI.
 */
using SelleVan.Bizlogic;
using SelleVan.Interface;

using log4net;



namespace SelleVan
{
    internal interface ICheckUpdateUtils
    {
        string AssemblyDirectory { get; }
        string GetMapconfigUri();
        string GetUpdateuri(string MapconfigUri);
        bool ResolveUpdateUri(string uri, bool Incremental);
        string GetUpdateUriFromMap();
        string H5CheckUpdate();
       
    }

}
