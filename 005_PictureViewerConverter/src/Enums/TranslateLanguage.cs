/*
 * Languages for translation, named by short codes as they stand; auto is member zero, so an unset
 * value is auto.
 */
namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 翻译语言
    /// </summary>
    public enum TranslateLanguage
    {
        auto,
        zh,
        en,
        jp,
        kor,
        fra,
        spa,
        ru,
        pt,
        de,
        it,
        dan,
        nl,
        may,
        swe,
        id,
        pl,
        rom,
        tr,
        el,
        hu
    }
}
