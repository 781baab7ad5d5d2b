using MelviLix.Interfaces;

namespace MelviLix.Node.Attributes
{
    public interface IValueDataInteger : IValueDataControl
    {
        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>
        /// The unit.
        /// </value>
        string Unit { get; set; }

        /// <summary>
        /// Gets or sets the min value.
        /// </summary>
        /// <value>
        /// The min value.
        /// </value>
        int MinValue { get; set; }

        /// <summary>
        /// Gets or sets the max value.
        /// </summary>
        /// <value>
        /// The max value.
        /// </value>
        int MaxValue { get; set; }
    }
}
