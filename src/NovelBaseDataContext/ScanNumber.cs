namespace NovelBaseDataContext
{
    /// <summary>
    /// One choice of a combo box: the text shown and the value it stands for.
    /// </summary>
    public class ScanNumber
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
