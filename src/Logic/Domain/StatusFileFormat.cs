/*
 * Lists the formats a device status file can arrive in, JSON or HTML.
 */
namespace HVisuPro.Logic.Domain
{
    public enum StatusFileFormat
    {
        JSON = 0,
        HTML = 1
    }
}
