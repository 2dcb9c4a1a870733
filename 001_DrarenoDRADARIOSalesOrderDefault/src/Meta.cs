namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    /// <summary>
    /// Field names of the Sage objects that the settings form filters and shows.
    /// </summary>
    public static class Meta
    {
        /// <summary>A price band's code.</summary>
        public const string Code = "Name";
    }
}
