/*
 * Orders the nodes of NamespaceTreeView. Node types come before control types. Under the
 * Building and General types, for which NamespaceBrowser returns a fixed set of folders in a fixed
 * order, that order is kept; all other siblings are sorted by their text.
 */
using System.Collections;
using System.Windows.Forms;
using MelviLix.Helpers.Namespace;
using MelviLix.NameSpace;

namespace MelviLix.Config.Helpers
{
	public class NamespaceSorter : IComparer
	{
		public int Compare(object x, object y)
		{
			var nodeX = x as TreeNode;
			var nodeY = y as TreeNode;
			if (nodeX == null || nodeY == null)
			{
				return nodeX == nodeY ? 0 : nodeX == null ? -1 : 1;
			}

			var kindX = nodeX.Tag is NodeTypeInfo ? 0 : 1;
			var kindY = nodeY.Tag is NodeTypeInfo ? 0 : 1;
			if (kindX != kindY)
			{
				return kindX.CompareTo(kindY);
			}

			if (nodeX.Tag is NodeTypeInfo typeX && nodeY.Tag is NodeTypeInfo typeY && nodeX.Parent?.Tag is NodeTypeInfo parent &&
			    (parent.Type == "NORSAVANGeneral.Building, NORSAVANGeneral" || parent.Type == "NORSAVANGeneral.General, NORSAVANGeneral"))
			{
				var order = NamespaceBrowser.GetAvailableSubObjectsWithFirstType(parent.Type);
				var indexX = order.IndexOf(typeX);
				var indexY = order.IndexOf(typeY);
				if (indexX >= 0 && indexY >= 0)
				{
					return indexX.CompareTo(indexY);
				}
			}

			return string.Compare(nodeX.Text, nodeY.Text, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
