/// <summary>
/// Holds build stamp and revision text as compile-time constants.
/// </summary>
class BuildDateStamp
{
    public const string Stamp = "2016-07-22";
    public const string Revision = "243261";
}
