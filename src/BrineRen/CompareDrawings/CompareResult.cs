namespace DrawingCompare
{
    /// <summary>
    /// One compared property: its value on the active drawing (Value1)
    /// and on the old drawing (Value2), and the results tab it belongs to.
    /// </summary>
    public class CompareResult
    {
        public string Category { get; set; }
        public string Property { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string TabName { get; set; }

        /// <summary>
        /// True when the active drawing's value equals the old drawing's.
        /// </summary>
        public bool Match
        {
            get { return Value1 == Value2; }
        }
    }
}
