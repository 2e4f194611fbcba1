/*
 * Names the paper sizes the print dialog offers. PrintJob turns one into a PageMediaSizeName by
 * adding one to its value, so each member's meaning rests entirely on its position.
 */
namespace PictureViewer.PrintManager.PrintSettings
{
    /// <summary>
    /// The paper names of System.Printing.PageMediaSizeName without its Unknown, in the same order
    /// (each value is one less), with the ISO prefix dropped: PageSize.A4 is ISOA4 - 1.
    /// </summary>
    public enum PageSize
    {
        /// <summary>
        /// A0 is 0 and maps to 1, ISOA0, and A4 is 7 and maps to 8, ISOA4. The order follows the
        /// library rather than size, which is why A10 sits between A1 and A2.
        /// </summary>
        A0, A1, A10, A2, A3, A3Rotated, A3Extra, A4, A4Rotated, A4Extra, A5, A5Rotated, A5Extra, A6,
        /// <summary>
        /// Inserting, removing or reordering any member shifts every later member onto a different
        /// printer paper name, with no compile error.
        /// </summary>
        A6Rotated, A7, A8, A9, B0, B1, B10, B2, B3, B4, B4Envelope, B5Envelope, B5Extra, B7, B8, B9,
        C0, C1, C10, C2, C3, C3Envelope, C4, C4Envelope, C5, C5Envelope, C6, C6Envelope,
        C6C5Envelope, C7, C8, C9, DLEnvelope, DLEnvelopeRotated, SRA3, JapanQuadrupleHagakiPostcard,
        JISB0, JISB1, JISB10, JISB2, JISB3, JISB4, JISB4Rotated, JISB5, JISB5Rotated, JISB6,
        JISB6Rotated, JISB7, JISB8, JISB9, JapanChou3Envelope, JapanChou3EnvelopeRotated,
        JapanChou4Envelope, JapanChou4EnvelopeRotated, JapanHagakiPostcard,
        JapanHagakiPostcardRotated, JapanKaku2Envelope, JapanKaku2EnvelopeRotated,
        JapanKaku3Envelope, JapanKaku3EnvelopeRotated, JapanYou4Envelope, NorthAmerica10x11,
        NorthAmerica10x14, NorthAmerica11x17, NorthAmerica9x11, NorthAmericaArchitectureASheet,
        NorthAmericaArchitectureBSheet, NorthAmericaArchitectureCSheet,
        NorthAmericaArchitectureDSheet, NorthAmericaArchitectureESheet, NorthAmericaCSheet,
        NorthAmericaDSheet, NorthAmericaESheet, NorthAmericaExecutive,
        NorthAmericaGermanLegalFanfold, NorthAmericaGermanStandardFanfold, NorthAmericaLegal,
        NorthAmericaLegalExtra, NorthAmericaLetter, NorthAmericaLetterRotated,
        NorthAmericaLetterExtra, NorthAmericaLetterPlus, NorthAmericaMonarchEnvelope,
        NorthAmericaNote, NorthAmericaNumber10Envelope, NorthAmericaNumber10EnvelopeRotated,
        NorthAmericaNumber9Envelope, NorthAmericaNumber11Envelope, NorthAmericaNumber12Envelope,
        NorthAmericaNumber14Envelope, NorthAmericaPersonalEnvelope, NorthAmericaQuarto,
        NorthAmericaStatement, NorthAmericaSuperA, NorthAmericaSuperB, NorthAmericaTabloid,
        NorthAmericaTabloidExtra, OtherMetricA4Plus, OtherMetricA3Plus, OtherMetricFolio,
        OtherMetricInviteEnvelope, OtherMetricItalianEnvelope, PRC1Envelope, PRC1EnvelopeRotated,
        PRC10Envelope, PRC10EnvelopeRotated, PRC16K, PRC16KRotated, PRC2Envelope,
        PRC2EnvelopeRotated, PRC32K, PRC32KRotated, PRC32KBig, PRC3Envelope, PRC3EnvelopeRotated,
        PRC4Envelope, PRC4EnvelopeRotated, PRC5Envelope, PRC5EnvelopeRotated, PRC6Envelope,
        PRC6EnvelopeRotated, PRC7Envelope, PRC7EnvelopeRotated, PRC8Envelope, PRC8EnvelopeRotated,
        /// <summary>
        /// The list goes on past the Roll sizes with further names, so grouping by kind is no guide
        /// to where a member belongs; only the library's order is.
        /// </summary>
        PRC9Envelope, PRC9EnvelopeRotated, Roll04Inch, Roll06Inch, Roll08Inch, Roll12Inch,
        Roll15Inch, Roll18Inch, Roll22Inch, Roll24Inch, Roll30Inch, Roll36Inch, Roll54Inch,
        JapanDoubleHagakiPostcard, JapanDoubleHagakiPostcardRotated, JapanLPhoto, Japan2LPhoto,
        JapanYou1Envelope, JapanYou2Envelope, JapanYou3Envelope, JapanYou4EnvelopeRotated,
        JapanYou6Envelope, JapanYou6EnvelopeRotated, NorthAmerica4x6, NorthAmerica4x8,
        NorthAmerica5x7, NorthAmerica8x10, NorthAmerica10x12, NorthAmerica14x17, BusinessCard,
        /// <summary>
        /// A member added after this one maps to a PageMediaSizeName only if the library defines
        /// that number; otherwise the cast yields an unnamed value.
        /// </summary>
        CreditCard
    }
}
