/*
 * Drives one sysfs GPIO pin as an input by running commands through OS.StartProcess: Allocate
 * stores the name and exports the pin, the setters configure it, Read polls it, and Release
 * unexports it.
 */
using MelviLix;
using System;
using System.Runtime.CompilerServices;

namespace MelviLix.Helpers.Hardware
{
	public class InputReader
	{
		public void Allocate(string name)
		{
			this.Name = name;
			// Each method embeds Name in a command string, so it first requires a non-empty name
			// of only letters, digits or underscores.
			if (!this.HasSafeName())
			{
				return;
			}
			OS.StartProcess("/bin/bash", "-c \"" + string.Format("echo \\\"{0}\\\" > /sys/class/gpio/export", this.Name) + "\"", "");
		}

		public void SetPinInput()
		{
			if (!this.HasSafeName())
			{
				return;
			}
			OS.StartProcess("/bin/bash", "-c \"" + string.Format("echo \\\"in\\\" > /sys/class/gpio/gpio{0}/direction", this.Name) + "\"", "");
		}

		public void SetPinPullup()
		{
			if (!this.HasSafeName())
			{
				return;
			}
			OS.StartProcess("gpio", string.Format("-g mode {0} up", this.Name), "");
		}

		public bool Read()
		{
			if (!this.HasSafeName())
			{
				return false;
			}
			// A value starting with "0" (pin low) yields true.
			if (OS.StartProcess("cat", string.Format("/sys/class/gpio/gpio{0}/value", this.Name), "").StartsWith("0"))
			{
				return true;
			}
			return false;
		}

		public void Release()
		{
			if (!this.HasSafeName())
			{
				return;
			}
			OS.StartProcess("/bin/bash", "-c \"" + string.Format("echo \\\"{0}\\\" > /sys/class/gpio/unexport", this.Name) + "\"", "");
		}

		private bool HasSafeName()
		{
			if (string.IsNullOrEmpty(this.Name))
			{
				return false;
			}
			foreach (char c in this.Name)
			{
				// Any other character, such as a space or quote, rejects the name.
				if (!char.IsLetterOrDigit(c) && c != '_')
				{
					return false;
				}
			}
			return true;
		}

		public string Name;
	}
}
