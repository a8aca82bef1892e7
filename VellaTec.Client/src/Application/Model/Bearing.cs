namespace VellaTec.Client.Application.Model
{
    /// <summary>
    /// Values are degrees clockwise from north.
    /// </summary>
    public enum Bearing
    {
        West = 270
    }
}
