namespace SimplePackingPrinter
{
    /// <summary>
    /// Barcodes that give commands when scanned on the packing screens.
    /// </summary>
    public static class Commands
    {
        public const string CloseBox = "CLOSE_BOX_CMD";
        public const string ClosePallet = "CLOSE_PALLET_CMD";
        public const string RepeatLast = "REPEAT_LAST_LABEL_CMD";
        public const string RevertLast = "REVERT_LAST_LABEL_CMD";
        public const string UploadJournalByFTP = "UPLOAD_JOURNAL_BY_FTP_CMD";
    }
}
