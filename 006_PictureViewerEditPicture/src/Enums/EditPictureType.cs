namespace PictureViewer.EditPicture.Enums
{
    /// <summary>
    /// The tools of the edit-picture window, in the item order of its tool list.
    /// </summary>
    public enum EditPictureType
    {
        Cropping,
        RemoveWatermark,
        Text,
        Repair,
        Enhancement,
        LosslessAmplification,
        SpecialEffects,
    }
}
