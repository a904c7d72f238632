namespace KeyboardOverdrive.Common.Config
{
    /// <summary>
    /// One element of a dotted parameter name, such as "Name[Index]".
    /// </summary>
    public struct Element
    {
        public string Name;
        public int Index;
    }
}
