namespace DepartureBoard
{
    /// <summary>How fast the flaps run through the characters when a row changes.</summary>
    internal enum FlapSpeed { Slow, Normal, Fast }
}
