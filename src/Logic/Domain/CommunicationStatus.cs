namespace HVisuPro.Logic.Domain
{
    /// <summary>
    /// Stav komunikace na zaklade provedenych testu pripojenni TCP port, HTTP, Status file
    /// </summary>
    public enum CommunicationStatus : int
    {
        Full = 0,
        Limited = 1,
        No = 2
    }

}
