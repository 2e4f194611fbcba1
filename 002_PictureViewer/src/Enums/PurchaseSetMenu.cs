namespace PictureViewer.Enums
{
    /// <summary>
    /// The page PayHelper.OpenVIP opens in the purchase window: VIP goods or point packs.
    /// </summary>
    public enum PurchaseSetMenu
    {
        VIP,
        Points,
    }
}
