/*
 * Browser event states with explicit values 0 to 3, so reordering members changes no value.
 */
namespace FendaTec.Enums
{
    /// <summary>
    /// 浏览器事件监听类型
    /// </summary>
    public enum WebBrowserEventAttackType
    {
        IsLoadeded = 0,
        IsLoading = 1,
        SecondIsLoaded = 2,
        SecondIsLoading = 3
    }
}
