/*
 * An abstract device node type that adds no members and reuses NodeBaseDevice's behaviour and both
 * constructors.
 */
using System.Runtime.Serialization;
using MelviLix.Node.Attributes;

namespace MelviLix.Node.Common
{
	public abstract class NodeBaseDeviceDemo : NodeBaseDevice
	{
		protected NodeBaseDeviceDemo()
		{
		}

		protected NodeBaseDeviceDemo(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
		}
	}
}
