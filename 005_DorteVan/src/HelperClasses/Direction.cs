namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Direction of a movement.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// None is 0, so it is the default value of a Direction.
        /// </summary>
        None,
        Up,
        Down
    }
}
