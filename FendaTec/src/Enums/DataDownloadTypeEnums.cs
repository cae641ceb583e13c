/*
 * Download kinds with explicit numbering: Templet 1, SaleActivity 2, SearchIndex 3,
 * SearchIndexAndClick 5, MainPosDataRecovery 6.
 */
namespace FendaTec.Enums
{
    public enum DataDownloadTypeEnums
    {
        Templet =1,
        SaleActivity,
        SearchIndex,
        SearchIndexAndClick = 5,
        MainPosDataRecovery
    }
}
