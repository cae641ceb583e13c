namespace SelleVan.Interface
{
    interface ISplasher
    {
        /// <summary>
        /// 打开闪屏
        /// </summary>
        void Show();

        /// <summary>
        /// 关闭闪屏
        /// </summary>
        void Close();
    }
}
