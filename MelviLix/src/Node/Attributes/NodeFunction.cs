/*
 * Method attribute with display metadata for a node function; Init and the protected copy
 * constructor copy DisplayName, Description, Hidden and Image from another instance, leaving
 * Category and the filter properties as they were.
 */
using System;
using MelviLix.Helpers;

namespace MelviLix.Node.Attributes
{

    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class NodeFunction : Attribute
    {
        public NodeFunction()
        {

        }
        protected NodeFunction(NodeFunction car)
        {
            Init(car);
        }

        public void Init(NodeFunction car)
        {
            DisplayName = car.DisplayName;
            Description = car.Description;
            Hidden = car.Hidden;
            Image = car.Image;
        }

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool Hidden { get; set; }
        public string Image { get; set; }
        public string Category { get; set; }

        public string FilterPropertyName { get; set; }
        public object FilterPropertyValue { get; set; }
    }

}
