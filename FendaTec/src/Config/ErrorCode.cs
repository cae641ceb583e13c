namespace FendaTec.Config
{
    /// <summary>
    /// 错误编码(以数值返回给页面)
    /// </summary>
    public enum ErrorCode
    {
        SysError,
        DbError,
        APIError,
        ParamError,
        LoginError,
        SyncPluRepeat,
        SyncNoCommodity,
        HtmlUpdate_loadinfo,
        HtmlUpdate_noversion,
        HtmlUpdate_nosupport,
        HtmlUpdate_md5checkfail,
        HtmlUpdate_lowestversion
    }
}
