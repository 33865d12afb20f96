/*
 * Labels each device log row as regular logging, logging start or logging end.
 */
namespace HVisuPro.Logic.Domain
{
    public enum DeviceLogRowType
    {
        DeviceLogging = 0,
        StartLogging = 1,
        EndLogging = 2
    }

}
