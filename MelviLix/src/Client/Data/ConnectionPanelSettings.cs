/*
 * Loads, saves and merges the client's connection profiles, which are kept as one
 * binary-serialized settings object in a data folder. Load reads the current file first. If that
 * fails, it merges files from the legacy folders, and if none can be read it uses a single default
 * profile. Whatever Load returns has a non-null profile list with no null entries. A custom binder
 * writes this assembly's types under a fixed legacy assembly name. On reading, the binder notes
 * when a file names a newer assembly version, and Load then rewrites the file in the legacy form.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

using MelviLix.Helpers;

namespace MelviLix.Client.Data
{
	/// <summary>
	/// Serialized by hand through ISerializable under three fixed keys, which the deserialization
	/// constructor reads back by the same names.
	/// </summary>
	[Serializable]
	public class ConnectionPanelSettings : ISerializable
	{
		/// <summary>
		/// Get/Set the current node
		/// </summary>
		public ConnectionProfile CurrentProfile { get; set; }

		/// <summary>
		/// Get/Set the profile list
		/// </summary>
		public List<ConnectionProfile> ProfileList { get; set; }

		/// <summary>
		/// The default settings set this to the same object as CurrentProfile and the only list
		/// entry.
		/// </summary>
		public ConnectionProfile ClientProfile { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public ConnectionPanelSettings()
		{
			// Starts with an empty list so profiles can be added at once; the deserialization
			// constructor does not run this and may leave the list null.
			ProfileList = [];
		}

		public ConnectionPanelSettings(SerializationInfo info, StreamingContext ctxt)
		{
			// The first failed read skips the rest, so a missing or mistyped key leaves that
			// property and every later one null; Normalize later replaces a null list.
			try
			{
				CurrentProfile = (ConnectionProfile)info.GetValue("CurrentProfile", typeof(ConnectionProfile));
				ProfileList = (List<ConnectionProfile>)info.GetValue("ProfileList", typeof(List<ConnectionProfile>));
				ClientProfile = (ConnectionProfile)info.GetValue("ClientProfile", typeof(ConnectionProfile));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// These keys must match the ones the deserialization constructor reads.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("CurrentProfile", CurrentProfile);
			info.AddValue("ProfileList", ProfileList);
			info.AddValue("ClientProfile", ClientProfile);
		}
	}

	/// <summary>
	/// Reads and writes settings under one data folder; the legacy folders are consulted only when
	/// the current file cannot be read.
	/// </summary>
	public class ConnectionPanelSettingsStore
	{
		/// <summary>
		/// Also tried first in each legacy folder.
		/// </summary>
		private const string BinaryFileName = "ConnectionPanelSettings3.bin";

		/// <summary>
		/// Tried in this order in each legacy folder, newest name first; the first file that reads
		/// successfully wins.
		/// </summary>
		private static readonly string[] LegacyFileNames =
		[
			BinaryFileName,
			"ConnectionPanelSettings2.bin",
			"ConnectionPanelSettings.bin"
		];

		private readonly string mDataPath;
		private readonly IReadOnlyList<string> mLegacyDataPaths;

		public ConnectionPanelSettingsStore(string dataPath, params string[] legacyDataPaths)
		{
			mDataPath = dataPath;
			// A null params array becomes empty so ReadLegacy can loop without a check.
			mLegacyDataPaths = legacyDataPaths ?? [];
		}

		public string BinaryFilePath => Path.Combine(mDataPath, BinaryFileName);

		public ConnectionPanelSettings Load()
		{
			// Checked before reading so that an existing but unreadable file is not overwritten by
			// fallback data further down.
			var binaryExists = File.Exists(BinaryFilePath);
			var settings = ReadBinary(BinaryFilePath, out var namesNewerAssembly);

			if (settings != null)
			{
				Normalize(settings);

				// The file loaded but named a newer assembly; saving again rewrites it with the
				// binder's legacy names, and a failed save is ignored.
				if (namesNewerAssembly)
				{
					TrySave(settings);
				}

				return settings;
			}

			// Merged legacy data is preferred over a default profile; either way the list is made
			// non-null.
			settings = Normalize(ReadLegacy() ?? CreateDefault());

			if (!binaryExists)
			{
				TrySave(settings);
			}

			return settings;
		}

		public void Save(ConnectionPanelSettings settings)
		{
			// The folder may not exist yet; File.Create then replaces any existing file
			// completely.
			Directory.CreateDirectory(mDataPath);

			using (var stream = File.Create(BinaryFilePath))
			{
				// When writing, the binder maps this assembly's type names to the legacy name;
				// exceptions reach the caller, unlike in TrySave.
				var formatter = new BinaryFormatter
				{
					Binder = new LegacyAssemblyVersionBinder(),
					SurrogateSelector = ConfigurationConverterHelper.SurrogateSelector
				};
				formatter.Serialize(stream, settings);
			}
		}

		/// <summary>
		/// Adds to target the profiles of a settings file (any of the three file versions) that it
		/// does not have yet, and returns how many were added.
		/// </summary>
		public static int Import(ConnectionPanelSettings target, string path)
		{
			// A missing file, an unreadable file or a file with another root type all read as
			// null, which becomes an InvalidDataException.
			var source = ReadBinary(path, out _) ?? throw new InvalidDataException("Not a connection settings file: " + path);
			// Counted after Normalize so removed null entries do not skew the result; e.g. a
			// target with 3 profiles and a source of 4 with one duplicate leaves 6, returning 3.
			var count = Normalize(target).ProfileList.Count;
			return Merge(target, source).ProfileList.Count - count;
		}

		private void TrySave(ConnectionPanelSettings settings)
		{
			try
			{
				Save(settings);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// One profile is shared as current profile, client profile and the only list entry.
		/// </summary>
		private static ConnectionPanelSettings CreateDefault()
		{
			var profile = new ConnectionProfile(true);
			var settings = new ConnectionPanelSettings
			{
				CurrentProfile = profile,
				ClientProfile = profile
			};

			settings.ProfileList.Add(profile);
			return settings;
		}

		/// <summary>
		/// Returns null when the file is absent, fails to deserialize or holds another type; the
		/// flag reports whether any type name read named a newer assembly.
		/// </summary>
		private static ConnectionPanelSettings ReadBinary(string path, out bool namesNewerAssembly)
		{
			namesNewerAssembly = false;

			if (!File.Exists(path))
			{
				return null;
			}

			try
			{
				using (var stream = File.OpenRead(path))
				{
					var binder = new LegacyAssemblyVersionBinder();
					var formatter = new BinaryFormatter
					{
						Binder = binder,
						TypeFormat = FormatterTypeStyle.TypesWhenNeeded,
						FilterLevel = TypeFilterLevel.Low,
						SurrogateSelector = ConfigurationConverterHelper.SurrogateSelector
					};
					// The as cast turns a file with some other root type into null rather than an
					// exception.
					var settings = formatter.Deserialize(stream) as ConnectionPanelSettings;
					namesNewerAssembly = binder.ReadNewerAssembly;
					return settings;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Takes at most one file per legacy folder. The first folder found supplies the base,
		/// including its current and client profiles, and later folders only add profiles that are
		/// missing. Returns null when no folder has a readable file.
		/// </summary>
		private ConnectionPanelSettings ReadLegacy()
		{
			ConnectionPanelSettings merged = null;

			foreach (var legacyDataPath in mLegacyDataPaths)
			{
				var settings = LegacyFileNames
					.Select(fileName => ReadBinary(Path.Combine(legacyDataPath, fileName), out _))
					.FirstOrDefault(candidate => candidate != null);

				if (settings == null)
				{
					continue;
				}

				merged = merged == null ? settings : Merge(merged, settings);
			}

			return merged;
		}

		/// <summary>
		/// Mutates and returns target; each source profile is checked against target as it grows,
		/// so duplicates within source are added only once.
		/// </summary>
		private static ConnectionPanelSettings Merge(ConnectionPanelSettings target, ConnectionPanelSettings source)
		{
			Normalize(target);
			Normalize(source);

			foreach (var profile in source.ProfileList)
			{
				if (!target.ProfileList.Any(existing => IsSameProfile(existing, profile)))
				{
					target.ProfileList.Add(profile);
				}
			}

			return target;
		}

		/// <summary>
		/// Mutates in place and returns the same object so calls can be chained.
		/// </summary>
		private static ConnectionPanelSettings Normalize(ConnectionPanelSettings settings)
		{
			settings.ProfileList ??= [];
			settings.ProfileList.RemoveAll(profile => profile == null);
			return settings;
		}

		/// <summary>
		/// Profiles must share the Manual flag and user name; manual ones then match on
		/// LocalAddress, others on AccessID, so two non-manual profiles of one user with equal
		/// AccessID match regardless of address.
		/// </summary>
		private static bool IsSameProfile(ConnectionProfile left, ConnectionProfile right)
		{
			if (left.Manual != right.Manual || left.UserName != right.UserName)
			{
				return false;
			}

			return left.Manual ? left.LocalAddress == right.LocalAddress : left.AccessID == right.AccessID;
		}

		private sealed class LegacyAssemblyVersionBinder : SerializationBinder
		{
			private const string LegacyAssemblyName = "MelviLix, Version=2.0.0.0, Culture=neutral, PublicKeyToken=null";
			private static readonly Version LegacyVersion = new(2, 0, 0, 0);
			private static readonly Regex AssemblyVersionPattern = new(@"MelviLix, Version=([\d.]+)");
			private static readonly System.Reflection.Assembly CurrentAssembly = typeof(ConnectionPanelSettings).Assembly;
			private static readonly string CurrentAssemblyName = CurrentAssembly.FullName;
			private readonly TypeNameConverter mTypeNameConverter = new();

			public bool ReadNewerAssembly { get; private set; }

			public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
			{
				// Null keeps the formatter's default assembly name, so only this assembly's types
				// get the fixed name.
				assemblyName = serializedType.Assembly == CurrentAssembly ? LegacyAssemblyName : null;
				var fullName = serializedType.FullName;
				// Generic type names embed the assembly names of their type arguments, as in a
				// list of ConnectionProfile, so those are rewritten too; null keeps the default.
				typeName = fullName != null && fullName.Contains(CurrentAssemblyName) ? fullName.Replace(CurrentAssemblyName, LegacyAssemblyName) : null;
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				// Sticky across every type in one stream: once any name points at a newer version,
				// the flag stays true.
				ReadNewerAssembly |= NamesNewerAssembly(assemblyName) || NamesNewerAssembly(typeName);
				return mTypeNameConverter.BindToType(assemblyName, typeName);
			}

			private static bool NamesNewerAssembly(string name)
			{
				return AssemblyVersionPattern.Matches(name).Cast<Match>().Any(match =>
					Version.TryParse(match.Groups[1].Value, out var version) && version > LegacyVersion);
			}
		}
	}
}
