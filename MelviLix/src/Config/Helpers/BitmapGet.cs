/*
 * Produces bitmaps for icons embedded in an images assembly and for media images from a node's
 * configuration. SVG is rendered at the requested square size, and other formats are copied into
 * memory. Icons are cached in a hashtable by resource name and size. Media are cached by WebPath
 * and size in a public list plus a dictionary index, which is rebuilt whenever the list is
 * replaced or its count changes. Failures give blank bitmaps of the requested size or 1 by 1
 * instead of exceptions.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;

using MelviLix.Node.Common;
using MelviLix.References;

using Svg;

namespace MelviLix.Config.Helpers
{
	public static class BitmapGet
	{
		private static List<MediaBufferItem> _indexedMediaBuffer;

		/// <summary>
		/// Spinner is looked up as a GIF; every other name gets .svg appended.
		/// </summary>
		public static Bitmap GetCommonIcon(string image, int size)
		{
			if (image == "Spinner")
			{
				return GetIcon("Spinner.gif", size);
			}

			return GetIcon(image + ".svg", size);
		}

		public static Bitmap GetIcon(string icon, int size)
		{
			var bmp = FindIcon(icon, size);

			if (bmp != null)
			{
				return bmp;
			}

			// A missing icon with a name and a positive size still yields a blank bitmap of that
			// size.
			if (icon != null && size > 0)
			{
				return new Bitmap(size, size);
			}

			return new Bitmap(1, 1);
		}

		private static Bitmap FindIcon(string icon, int size)
		{
			try
			{
				if (icon == null)
				{
					return null;
				}

				// The cache key uses the full resource name, so GetMedia's fallback lookups share
				// entries with GetIcon.
				icon = "NORSAVANImages.Main." + icon;

				var key = GetIconBuffer(icon, size);

				if (key != null)
				{
					return key;
				}

				var assembly = Assembly.Load("NORSAVANImages");

				using (var stream = assembly.GetManifestResourceStream(icon))
				{
					if (stream != null)
					{
						// SVG is chosen by a case-insensitive .svg anywhere in the name; a size of
						// zero or less keeps the document's own size.
						if (icon.ToLower().Contains(".svg"))
						{
							var svgDocument = SvgDocument.Open<SvgDocument>(stream);

							if (size > 0)
							{
								svgDocument.Width = size;
								svgDocument.Height = size;
							}

							var bmp = svgDocument.Draw();

							AddIconBuffer(icon, size, bmp);

							return bmp;
						}

						var bmp2 = BitmapFromCopy(stream);

						AddIconBuffer(icon, size, bmp2);

						return bmp2;
					}
				}
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Keys combine resource name and size, so each size is rendered and cached separately.
		/// </summary>
		public static Hashtable IconBuffer = new Hashtable();
		public static List<MediaBufferItem> MediaBuffer = new List<MediaBufferItem>();
		/// <summary>
		/// Lookup mirror of MediaBuffer; for duplicate keys it keeps the first bitmap in list
		/// order.
		/// </summary>
		private static readonly Dictionary<(string Key, int Size), Bitmap> _mediaBufferIndex = new Dictionary<(string Key, int Size), Bitmap>();
		private static readonly object _mediaBufferLock = new object();
		/// <summary>
		/// -1 never equals a list count, so the first access rebuilds the index.
		/// </summary>
		private static int _indexedMediaBufferCount = -1;



		public static void AddIconBuffer(string key, int size, Bitmap bmp)
		{
			lock (IconBuffer.SyncRoot)
			{
				IconBuffer[$"NORSAVANImages; {key}; {size}"] = bmp;
			}
		}

		public static Bitmap GetIconBuffer(string key, int size)
		{
			var bmp = IconBuffer[$"NORSAVANImages; {key}; {size}"];

			if (bmp is Bitmap bitmap)
			{
				return bitmap;
			}

			return null;
		}

		public static Bitmap GetMedia(NodeHost mainNode, ImageReference image, int size)
		{
			try
			{
				if (image == null)
				{
					return new Bitmap(1, 1);
				}

				var key = GetMediaBuffer(image, size);

				if (key != null)
				{
					return key;
				}

				// This placeholder is not cached, so a later call retries once the host and config
				// are set.
				if (mainNode.ImagesHost == null || mainNode.Config == null)
				{
					return new Bitmap(size, size);
				}

				if (!image.IsInternal)
				{
					using (var stream = mainNode.Config.GetMediaFile(image.MediaPath))
					{
						var name = image.ToString();

						// Without a media file, the reference's string form is tried as an
						// embedded icon; if there is none, the null stream yields a 1 by 1 bitmap
						// that is cached.
						if (stream == null)
						{
							var icon = FindIcon(name, size);

							if (icon != null)
							{
								AddMediaBuffer(image, size, icon);

								return icon;
							}
						}

						var bmp = BitmapFromStream(stream, name, size);

						AddMediaBuffer(image, size, bmp);

						return bmp;
					}
				}

				{
					using (var stream = mainNode.Config.GetDataFile(image.ObjectName, image.InternalImageName))
					{
						var bmp = BitmapFromStream(stream, image.ToString(), size);

						AddMediaBuffer(image, size, bmp);

						return bmp;
					}
				}
			}
			catch (Exception)
			{
			}

			return new Bitmap(1, 1);
		}

		/// <summary>
		/// Drops every cached size of this WebPath from both the list and the index.
		/// </summary>
		public static void ResetMedia(ImageReference image)
		{
			lock (_mediaBufferLock)
			{
				SynchronizeMediaBufferIndex();
				var key = image.WebPath;
				MediaBuffer.RemoveAll(x => x.Key == key);
				var keys = new List<(string Key, int Size)>();

				foreach (var indexedKey in _mediaBufferIndex.Keys)
				{
					if (indexedKey.Key == key)
					{
						keys.Add(indexedKey);
					}
				}

				foreach (var indexedKey in keys)
				{
					_mediaBufferIndex.Remove(indexedKey);
				}

				_indexedMediaBufferCount = MediaBuffer.Count;
			}
		}

		/// <summary>
		/// The list keeps every entry, duplicates included, while the index keeps the first per key
		/// and size.
		/// </summary>
		public static void AddMediaBuffer(ImageReference key, int size, Bitmap bmp)
		{
			lock (_mediaBufferLock)
			{
				SynchronizeMediaBufferIndex();
				MediaBuffer.Add(new MediaBufferItem { Key = key.WebPath, Size = size, Bitmap = bmp });
				if (!_mediaBufferIndex.ContainsKey((key.WebPath, size))) _mediaBufferIndex.Add((key.WebPath, size), bmp);
				_indexedMediaBuffer = MediaBuffer;
				_indexedMediaBufferCount = MediaBuffer.Count;
			}
		}

		public static Bitmap GetMediaBuffer(ImageReference key, int size)
		{
			if (key == null)
			{
				return null;
			}

			lock (_mediaBufferLock)
			{
				SynchronizeMediaBufferIndex();
				return _mediaBufferIndex.TryGetValue((key.WebPath, size), out var bmp) ? bmp : null;
			}
		}

		/// <summary>
		/// For example, outside code adds an item to MediaBuffer and the count goes from 4 to 5, so
		/// the index is rebuilt; assigning a new list also triggers a rebuild.
		/// </summary>
		private static void SynchronizeMediaBufferIndex()
		{
			if (ReferenceEquals(_indexedMediaBuffer, MediaBuffer) && _indexedMediaBufferCount == MediaBuffer.Count)
			{
				return;
			}

			_mediaBufferIndex.Clear();

			foreach (var item in MediaBuffer)
			{
				if (!_mediaBufferIndex.ContainsKey((item.Key, item.Size))) _mediaBufferIndex.Add((item.Key, item.Size), item.Bitmap);
			}

			_indexedMediaBuffer = MediaBuffer;
			_indexedMediaBufferCount = MediaBuffer.Count;
		}

		private static Bitmap BitmapFromStream(Stream stream, string name, int size)
		{
			if (stream == null)
			{
				return new Bitmap(1, 1);
			}

			if (name.ToLower().Contains(".svg"))
			{
				if (size > 0)
				{
					var doc = SvgDocument.Open<SvgDocument>(stream);

					// A 512 by 256 document gets a 0,0,255,255 view box before it is set to size
					// by size.
					if (doc.Width.Value == 512)
					{
						if (doc.Height.Value == 256)
						{
							var box = new SvgViewBox(0, 0, 255, 255);
							doc.ViewBox = box;
						}
					}

					doc.Width = size;
					doc.Height = size;

					return doc.Draw();
				}
				
				return SvgDocument.Open<SvgDocument>(stream).Draw();
			}

			return BitmapFromCopy(stream);
		}

		// A Bitmap reads its stream for as long as it lives, so it gets a copy that outlives the caller's stream.
		private static Bitmap BitmapFromCopy(Stream stream)
		{
			var buffer = new MemoryStream();
			stream.CopyTo(buffer);
			buffer.Position = 0;
			return new Bitmap(buffer);
		}

		/// <summary>
		/// The stream can be disposed on return because raster images are copied first and SVG is
		/// drawn before returning.
		/// </summary>
		public static Bitmap GetImageFromBytes(byte[] bytes, string name, int size)
		{
			using (var stream = new MemoryStream(bytes))
			{
				return BitmapFromStream(stream, name, size);
			}
		}
	}
}
