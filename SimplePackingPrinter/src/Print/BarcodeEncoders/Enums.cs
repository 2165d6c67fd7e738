/*
 * Enumerations naming barcode symbologies and the options an encoder can take, each member
 * carrying a Description attribute with its display text. Several option enums tag one member with
 * DefaultItem, and AusPostEncoding also tags one with IgnoreItem; Symbology has neither tag. Apart
 * from Symbology.Invalid, no member sets an explicit value, so each enum numbers its members from
 * 0 in declaration order.
 */
using System.ComponentModel;

namespace SimplePackingPrinter.Print.BarcodeEncoders
{
    /// <summary>
    /// Members take implicit values by position, from CodeOne = 0 up to Addon5 = 68, so inserting
    /// or reordering a member shifts the numeric value of every member after it.
    /// </summary>
    public enum Symbology
    {
        [Description(@"Code One")]
        CodeOne,
        [Description(@"USD-3")]
        Code39,
        [Description(@"USD-3 extended")]
        Code39Extended,
        [Description(@"LOGMARS")]
        LOGMARS,
        [Description(@"HIBC flavour of Code 39")]
        Code32,
        [Description(@"PharmaZentralNummer")]
        PharmaZentralNummer,
        [Description(@"Pharmacode")]
        Pharmacode,
        [Description(@"Pharmacode TWO-TRACK")]
        Pharmacode2Track,
        [Description(@"USD-5")]
        Code93,
        [Description(@"Channel")]
        ChannelCode,
        [Description(@"Telepen")]
        Telepen,
        [Description(@"Telepen numeric")]
        TelepenNumeric,
        [Description(@"USD-8")]
        Code128,
        [Description(@"EAN-14")]
        EAN14,
        [Description(@"SSCC")]
        SSCC18,
        [Description(@"Standard 2 of 5")]
        Standard2of5,
        [Description(@"Interleaved 2 of 5")]
        Interleaved2of5,
        [Description(@"Matrix 2 of 5")]
        Matrix2of5,
        [Description(@"IATA")]
        IATA2of5,
        [Description(@"Data Logic")]
        DataLogic2of5,
        [Description(@"ITF-14")]
        ITF14,
        [Description(@"Deutsche Post Identcode")]
        DeutschePostIdentCode,
        [Description(@"Deutshe Post Leitcode")]
        DeutshePostLeitCode,
        [Description(@"Codabar")]
        Codabar,
        [Description(@"MSI Plessey")]
        MSIPlessey,
        [Description(@"UK Plessey")]
        UKPlessey,
        [Description(@"Code 11")]
        Code11,
        [Description(@"ISBN")]
        ISBN,
        [Description(@"EAN-13")]
        EAN13,
        [Description(@"EAN-8")]
        EAN8,
        [Description(@"UPCA")]
        UPCA,
        [Description(@"UPCE")]
        UPCE,
        [Description(@"DataBar Omni")]
        DatabarOmni,
        [Description(@"DataBar Omni Stacked")]
        DatabarOmniStacked,
        [Description(@"GS1 DataBar Stacked")]
        DatabarStacked,
        [Description(@"DataBar Truncated")]
        DatabarTruncated,
        [Description(@"DataBar Limited")]
        DatabarLimited,
        [Description(@"GS1 DataBar Expanded")]
        DatabarExpanded,
        [Description(@"GS1 DataBar")]
        DatabarExpandedStacked,
        [Description(@"ECC200")]
        DataMatrix,
        [Description(@"QR Code (ISO 18004)")]
        QRCode,
        [Description(@"Micro QR Code")]
        MicroQRCode,
        [Description(@"Aztec code")]
        Aztec,
        [Description(@"Aztec Runes")]
        AztecRunes,
        [Description(@"MaxiCode")]
        MaxiCode,
        [Description(@"PDF417")]
        PDF417,
        [Description(@"Compact PDF417")]
        PDF417Truncated,
        [Description(@"MicroPDF417")]
        MicroPDF417,
        [Description(@"Australia Post Standard")]
        AusPostStandard,
        [Description(@"Australia Post Replypaid")]
        AusPostReplyPaid,
        [Description(@"Australia Post Redirect")]
        AusPostRedirect,
        [Description(@"Australia Post Routing")]
        AusPostRouting,
        [Description(@"USPS / IMB")]
        USPS,
        [Description(@"PostNet")]
        PostNet,
        [Description(@"Planet")]
        Planet,
        [Description(@"Korean Post")]
        KoreaPost,
        [Description(@"Facing Identification Mark")]
        FIM,
        [Description(@"Royal Mail")]
        RoyalMail,
        [Description(@"Royal Dutch TPG Post KIX Code")]
        KixCode,
        [Description(@"DAFT Code")]
        DaftCode,
        [Description(@"Flattermarken")]
        Flattermarken,
        [Description(@"Japan Post")]
        JapanPost,
        [Description(@"Codablock-F")]
        CodablockF,
	    [Description(@"Code 16K")]
        Code16K,
        [Description(@"Dotcode")]
        DotCode,
	    [Description(@"GridMatrix")]
        GridMatrix,
        [Description(@"Code 49")]
        Code49,
        [Description(@"Han Xin")]
        HanXin,
        [Description(@"EAN-5")]
        Addon5,
        /// <summary>
        /// Invalid is pinned at -1, below the implicit range, so it cannot collide with a real
        /// symbology; default(Symbology), value 0, is CodeOne, not Invalid.
        /// </summary>
        [Description(@"")]
        Invalid = -1
    }

    /// <summary>
    /// Values are Numeric = 0, Character = 1, Custom = 2; Numeric is the DefaultItem and Custom
    /// carries IgnoreItem.
    /// </summary>
    public enum AusPostEncoding
    {
        [Description("Numeric")][DefaultItem]
        Numeric,
        [Description("Character")]
        Character,
        [Description("Custom")][IgnoreItem]
        Custom
    }
    
    /// <summary>
    /// Each description pairs a composite component with a linear symbol, e.g. CC-A with UPC-A; CCA
    /// is both the DefaultItem and the zero value.
    /// </summary>
    public enum CompositeMode
    {
        [Description("CC-A or UPC-A")][DefaultItem]
        CCA,
        [Description("CC-B or UPC-E")]
        CCB,
        [Description("CC-C")]
        CCC
    }
    
    public enum EncodingMode
    {
        [Description("Standard")][DefaultItem]
        Standard,
        [Description("GS1")]
        GS1,
        [Description("HIBC")]
        HIBC
    }

    public enum I2of5CheckDigitType
    {
        [Description("USS")][DefaultItem]
        USS,
        [Description("OPCC")]
        OPCC
    }

    public enum ITF14BearerStyle
    {
        [Description("None")][DefaultItem]
        None,
        [Description("Horizonal")]
        Horizonal,
        [Description("Rectangle")]
        Rectangle
    }

    /// <summary>
    /// DefaultItem marks Mod10, value 1, while an unset field of this type holds 0, which is None,
    /// so the tagged default and default(MSICheckDigitType) differ.
    /// </summary>
    public enum MSICheckDigitType
    {
        [Description("None")]
        None,
        [Description("Mod-10")][DefaultItem]
        Mod10,
        [Description("Mod-10 then Mod-10")]
        Mod10Mod10,
        [Description("Mod-11")]
        Mod11,
        [Description("Mod-11 then Mod-10")]
        Mod11Mod10
    }

    /// <summary>
    /// Members count from 0, so each numeric value is the mode number minus 2: Mode2 = 0, Mode4 =
    /// 2, Mode6 = 4.
    /// </summary>
    public enum MaxicodeMode
    {
        [Description("Mode 2")][DefaultItem]
        Mode2,
        [Description("Mode 3")]
        Mode3,
        [Description("Mode 4 (Standard)")]
        Mode4,
        [Description("Mode 5 (Enhanced)")]
        Mode5,
        [Description("Mode 6")]
        Mode6
    }

    /// <summary>
    /// DefaultItem marks Medium, value 1, while the zero value is Low, the same split as in
    /// MSICheckDigitType.
    /// </summary>
    public enum QRCodeErrorLevel
    {
        [Description("Low")]
        Low,
        [Description("Medium")][DefaultItem]
        Medium,
        [Description("Quartile")]
        Quartile,
        [Description("High")]
        High
    }

    /// <summary>
    /// TextAlignment and TextPosition carry no DefaultItem tag; their zero values are Center and
    /// UnderBarcode.
    /// </summary>
    public enum TextAlignment
    {
        [Description("Center")]
        Center,
        [Description("Left")]
        Left,
        [Description("Right")]
        Right,
        [Description("Stretch")]
        Stretch
    }

    public enum TextPosition
    {
        [Description("Under Barcode")]
        UnderBarcode,
        [Description("Above Barcode")]
        AboveBarcode
    }
}
