namespace QuabeTix.PHM6000
{
    /// <summary>
    /// PHM6000枚举
    /// </summary>
    public enum GPIOLine
    {
        /// <summary>
        /// Members take implicit values 0 through 7 in declaration order. Inserting or reordering
        /// members changes the number sent for every later line.
        /// </summary>
        Line21,
        Line22,
        Line23,
        Line24,
        Line25,
        Line26,
        Line27,
        Line28
    }
}
