namespace SelleVan.Interface
{
    interface ICheckUpdateBegin
    {
        /// <summary>
        /// The form DLL and namespace default to empty, and the window name defaults to "FendaTec".
        /// </summary>
        bool CheckUpdate(string situation, string dynamicFormDllPath = "", string dynamicFormNameSpace = "", string findWindowsName = "FendaTec");
        bool CheckUpdateH5( bool showForm ,string dynamicFormDllPath = "", string dynamicFormNameSpace = "");  //showform 是否展示界面
    }
}
