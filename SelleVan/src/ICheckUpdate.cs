/*
 * Public contract for starting an update check. The UpdateBegin overloads take a situation plus an
 * optional form DLL path, namespace and window name. H5UpdateBegin can optionally show a form.
 */
using SelleVan.Bizlogic;
using SelleVan.Interface;

using log4net;



namespace SelleVan
{
    public interface ICheckUpdate
    {
        bool UpdateBegin(string situation);
        bool UpdateBegin(string situation,string findWindowsName);
        bool UpdateBegin(string situation, string dynamicFormDllPath, string dynamicFormNameSpace);
        bool UpdateBegin(string situation, string dynamicFormDllPath, string dynamicFormNameSpace,string findWindowsName);
        bool H5UpdateBegin(bool showform = true);
        bool H5UpdateBegin( string dynamicFormDllPath, string dynamicFormNameSpace, bool showform = true);
    }

}
