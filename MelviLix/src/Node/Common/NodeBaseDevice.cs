/*
 * Manages a device node's connection lifecycle and the results of device discovery on top of
 * NodeBase. On start it launches ConnectAsync without awaiting it and routes any fault to
 * Host.Exception. On stop it waits up to ten seconds for that pending connect, then disconnects
 * the driver and stops discovery. Callers report link changes through ConnectionEstablished and
 * ConnectionDropped, which update Connected. Discovery needs InitDiscovery before StartDiscovery
 * or RefreshDiscovery do anything, and found devices collect in DiscoveryList by unique address
 * until DiscoveryEnd publishes the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using MelviLix.Drivers.Common;
using MelviLix.Drivers.Discovery;
using MelviLix.Node.Attributes;
using MelviLix.Log.Common;

namespace MelviLix.Node.Common
{
	public abstract class NodeBaseDevice : NodeBase
	{
		public delegate void ConnectedDelegate();

		/// <summary>
		/// Caps how long OnStopAsync waits for an unfinished connect before it disconnects anyway.
		/// </summary>
		private static readonly TimeSpan _connectShutdownWait = TimeSpan.FromSeconds(10);

		public abstract IDriver Driver { get; }

		public event ConnectedDelegate ConnectEvent;

		private DiscoveryDriver mDiscovery;
		private bool _enabled;
		private bool mDemoMode;
		private bool mDiscoverySupported;
		private DiscoverySetting mDeviceDiscovery;
		private bool _connected;
		private Task _connectTask = Task.CompletedTask;
		private List<DiscoveryData> mDiscoveryList;

		protected NodeBaseDevice()
		{
			DeviceDiscovery = new DiscoverySetting();
			DiscoveryList = new List<DiscoveryData>();
		}

		protected NodeBaseDevice(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
		}

		#region Settings

		[NodeSetting(
			DisplayName = "Enabled",
			Category = "\t\t\t\t\t\t\t\t\t\t\tDriver",
			Description = "Enables/disables the operation of the device.")]
		public bool Enabled
		{
			get => _enabled;
			set
			{
				_enabled = value;
				OnPropertyChanged(nameof(Enabled));
			}
		}

		[NodeSetting(
			DisplayName = "Demo Mode",
			Category = "\t\t\t\t\t\t\t\t\t\t\tDriver",
			Description = "Enable demo mode. Used for demo without connected equipment.")]
		public bool DemoMode
		{
			get => mDemoMode;
			set
			{
				mDemoMode = value;
				OnPropertyChanged(nameof(DemoMode));
			}
		}

		[NodeSetting(Hidden = true)]
		public bool DiscoverySupported
		{
			get => mDiscoverySupported;
			set
			{
				mDiscoverySupported = value;
				OnPropertyChanged(nameof(DiscoverySupported));
			}
		}

		[NodeSetting(
			DisplayName = "Discovery",
			Category = "\t\t\t\t\t\t\t\t\t\t\tDriver",
			FilterPropertyName = "DiscoverySupported",
			FilterPropertyValue = true)]
		public DiscoverySetting DeviceDiscovery
		{
			get => mDeviceDiscovery;
			set
			{
				mDeviceDiscovery = value;
				OnPropertyChanged(nameof(DeviceDiscovery));
			}
		}

		#endregion

		#region Values

		[NodeValue(
			DisplayName = "Connected",
			Description = "Connection state of the device.",
			Template = "Label",
			ReadOnly = true,
			PersistToDatabase = false)]
		public bool Connected
		{
			get => _connected;
			protected set
			{
				_connected = value;
				OnPropertyChanged(nameof(Connected));
			}
		}

		#endregion

		public void ConnectionEstablished() => OnConnected(true);

		public void ConnectionDropped() => OnConnected(false);

		/// <summary>
		/// Connected changes and ConnectEvent fires only on an actual transition, so repeated
		/// ConnectionEstablished calls raise the event once. LogDeviceExceptions still runs on
		/// every connected report, even a repeated one.
		/// </summary>
		private void OnConnected(bool connected)
		{
			if (Connected != connected)
			{
				Connected = connected;
				
				if (Connected)
				{
					ConnectEvent?.Invoke();
					Host.Message(MessageType.Event, "[DeviceConnected]");
				}
			}

			if (connected)
			{
				//Get any errors that started up before we were connected. This can
				//happen in cases where there is a delay in connecting or tasks are running
				//in the background.
				LogDeviceExceptions(true);
			}
		}

		#region Runtime Operation

		/// <summary>
		/// Resets to not connected and no discovery. InitDiscovery can set DiscoverySupported back
		/// to true afterwards.
		/// </summary>
		protected override void OnInit()
		{
			base.OnInit();
			DiscoverySupported = false;
			Connected = false;
		}

		protected override async Task OnStartAsync()
		{
			Host.ForcePropertyChange(nameof(DiscoverySupported));

			await base.OnStartAsync();

			// Not awaited, so start finishes while the device may still be connecting. The
			// continuation runs only when the task faults, and it passes the first inner exception
			// of the flattened aggregate.
			_connectTask = ConnectAsync();
			_connectTask.ContinueWith(t =>
			{
				Host.Exception("Error connecting device.", t.Exception?.Flatten().InnerException);
			},
			TaskContinuationOptions.OnlyOnFaulted);
		}

		protected override async Task OnStopAsync()
		{
			await base.OnStopAsync();

			// Waiting first keeps a connect that is still in flight from completing after the
			// disconnect.
			await WaitForPendingConnectAsync();

			await DisconnectAsync();
		}

		private async Task WaitForPendingConnectAsync()
		{
			try
			{
				//Don't hold up program close for long while connecting a device
				//is almost complete, but not yet complete. Give up after 10 seconds.
				await Task.WhenAny(_connectTask, Task.Delay(_connectShutdownWait));
			}
			catch (Exception)
			{
			}
		}

		#endregion

		/// <summary>
		/// Demo mode returns before touching the driver, so nothing here sets Connected. A disabled
		/// device also skips the driver and only logs an event.
		/// </summary>
		public async Task ConnectAsync()
		{
			if (DemoMode)
			{
				Host.Message(MessageType.Event, "Demo mode");
				return;
			}

			if (Enabled)
			{
				if (Driver != null)
				{
					await Driver.ConnectAsync();
				}
				else
				{
					Host.Message(MessageType.Error, "Driver is null.");
				}
			}
			else
			{
				Host.Message(MessageType.Event, "[DeviceDisabled]");
			}
		}

		/// <summary>
		/// Runs regardless of Enabled or DemoMode. A null driver or a discovery that was never
		/// initialised is simply skipped.
		/// </summary>
		public async Task DisconnectAsync()
		{
			if (Driver != null)
			{
				await Driver.DisconnectAsync();
			}

			mDiscovery?.Stop();
		}

		/// <summary>
		/// Until this runs, mDiscovery is null and the discovery functions do nothing. Init
		/// receives this node.
		/// </summary>
		public void InitDiscovery(DiscoveryDriver driver)
		{
			mDiscovery = driver;
			mDiscovery.Init(this);
			DiscoverySupported = true;
		}

		#region Dynamic Properties

		[NodeValue(Hidden = true)]
		public List<DiscoveryData> DiscoveryList
		{
			get => mDiscoveryList;
			set
			{
				mDiscoveryList = value;
				OnPropertyChanged(nameof(DiscoveryList));
			}
		}

		#endregion

		#region Functions

		[NodeFunction(Hidden = true)]
		public void StartDiscovery()
		{
			// Assigning a new list drops earlier results and raises a property change, whereas
			// RefreshDiscovery keeps the current list.
			DiscoveryList = [];
			mDiscovery?.Start();
		}

		[NodeFunction(Hidden = true)]
		public void RefreshDiscovery()
		{
			mDiscovery?.Start();
		}

		/// <summary>
		/// Deduplicates by Address, so a second report for a listed address is ignored even if its
		/// other data differ. Adding raises no change notification; DiscoveryEnd forces one.
		/// </summary>
		public void OnDiscovery(DiscoveryData data)
		{
			var discovery = DiscoveryList.FirstOrDefault(x => x.Address == data.Address);
			
			// If we don't find the device, add it
			if (discovery == null)
			{
				DiscoveryList.Add(data);
			}
		}

		public void DiscoveryEnd()
		{
			Host.ForcePropertyChange(nameof(DiscoveryList));
		}

		/// <summary>
		/// Does nothing by default; derived devices may override it.
		/// </summary>
		[NodeFunction(Hidden = true)]
		public virtual void DiscoveryComplete(DiscoveryData data)
		{
		}

		#endregion
	}
}
