namespace AlviVik
{
    /// <summary>
    /// One row of the message list: szNo is the message's index in the list of extracted
    /// messages, the rest are the fields the list shows and the preview copies.
    /// </summary>
    public class ExMailHeaderClass
    {
        public string szNo { get; set; }
        public string szFrom { get; set; }
        public string szSubject { get; set; }
        public string szDate { get; set; }
        public string szATTSTAT { get; set; }
        public string szTYPE { get; set; }
    }
}
