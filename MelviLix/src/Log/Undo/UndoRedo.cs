/*
 * Keeps an undo/redo history of edits to a NodeHost tree and replays them. Edits arrive as IAction
 * records through ConfigurationChanged and are stored in an UndoBuffer. Undo and Redo take the
 * next record from that buffer and check its concrete type. They then apply its old or new state
 * to the node found by path under Configuration. The public node helpers below do the tree work
 * for both directions.
 */
using System;

using MelviLix.Helpers;
using MelviLix.Log.Data;
using MelviLix.Node;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Services.Params;

namespace MelviLix.Log.Undo
{
	public class UndoRedo
	{
		/// <summary>
		/// History owned by this instance; ClearUndoBuffer empties it and the text getters read
		/// from it.
		/// </summary>
		UndoBuffer mUndoBuffer;
		NodeHost Configuration;

		public UndoRedo ( NodeHost configuration )
		{
			mUndoBuffer = new UndoBuffer();
			this.Configuration = configuration;
		}

		/// <summary>
		/// A null action is ignored and leaves the history unchanged.
		/// </summary>
		public void ConfigurationChanged ( IAction action )
		{
			if ( action != null )
			{
				mUndoBuffer.Do ( action );
			}
		}

		/// <summary>
		/// Returns the reverted action, or null when nothing can be undone or the popped record
		/// matches none of the types below.
		/// </summary>
		public IAction Undo()
		{
			if ( mUndoBuffer.CanUndo )
			{
				IAction actionUndo = mUndoBuffer.Undo();
				if ( actionUndo is ActionAdd )
				{
					var action = actionUndo as ActionAdd;
					// Undoing an add removes the node at the action's Path.
					ActionDeleteNode ( action.Path );
					return action;
				}
				else if ( actionUndo is ActionReplace )
				{
					var action = actionUndo as ActionReplace;
					// The stored OldObject replaces the node at ObjectPath; Redo does the same
					// with NewObject.
					ActionReplaceNode ( action.ObjectPath, action.OldObject );
					return action;
				}
				else if ( actionUndo is ActionDelete )
				{
					var action = actionUndo as ActionDelete;
					// Undoing a delete re-inserts the stored node under ParentPath with its
					// recorded Name at the recorded Index.
					ActionAddNode ( action.ParentPath, action.Object, action.Name, action.Index );
					return action;
				}
				else if ( actionUndo is ActionSettingChanged )
				{
					var action = actionUndo as ActionSettingChanged;
					Configuration.GetNode ( action.Path, true ).SetSetting ( action.OldSetting.Name, action.OldSetting.Value, false );
					return action;
				}
				else if ( actionUndo is ActionValueSettingChanged )
				{
					var action = actionUndo as ActionValueSettingChanged;
					Configuration.GetNode ( action.Path, true ).SetValueSetting ( action.Value, action.Setting, action.OldData );
					return action;
				}
				else if ( actionUndo is ActionValueUnitsChanged )
				{
					var action = actionUndo as ActionValueUnitsChanged;
					// OldData is cast to SetValueUnitsParams; any other type throws
					// InvalidCastException.
					Configuration.GetNode ( action.Path, true ).SetValueUnits ( action.Value, (SetValueUnitsParams)action.OldData );
					return action;
				}
				else if ( actionUndo is ActionRename )
				{
					var action = actionUndo as ActionRename;
					// After the rename the node lives at NewPath, so it is looked up there and
					// given OldName back.
					ActionRenameNode ( action.NewPath, action.OldName );
					return action;
				}
				else if ( actionUndo is ActionMove _ )
				{
					var action = actionUndo as ActionMove;
					ActionMove ( action.ObjectPath, action.OldIndex );
					return action;
				}
				else if ( actionUndo is ActionDrop )
				{
					var action = actionUndo as ActionDrop;
					// Moves the node from NewPath back under the parent of OldPath at OldIndex,
					// e.g. NewPath R\B\X and OldPath R\A\X put it back under R\A.
					ActionDragDrop ( action.NewPath, action.OldPath, action.OldIndex );
					return action;
				}
			}

			return null;
		}

		/// <summary>
		/// Mirror of Undo: reapplies the new state and returns the action, or null.
		/// </summary>
		public IAction Redo()
		{
			if ( mUndoBuffer.CanRedo )
			{
				IAction actionRedo = mUndoBuffer.Redo();
				if ( actionRedo is ActionAdd )
				{
					var action = actionRedo as ActionAdd;
					// Redo passes -1 as the index instead of a recorded position.
					ActionAddNode ( action.ParentPath, action.Object, action.Name, -1 );
					return action;
				}
				else if ( actionRedo is ActionReplace )
				{
					var action = actionRedo as ActionReplace;
					ActionReplaceNode ( action.ObjectPath, action.NewObject );
					return action;
				}
				else if ( actionRedo is ActionDelete )
				{
					var action = actionRedo as ActionDelete;
					ActionDeleteNode ( action.ObjectPath );
					return action;
				}
				else if ( actionRedo is ActionSettingChanged )
				{
					var action = actionRedo as ActionSettingChanged;
					Configuration.GetNode ( action.Path, true ).SetSetting ( action.NewSetting.Name, action.NewSetting.Value, false );
					return action;
				}
				else if ( actionRedo is ActionValueSettingChanged )
				{
					var action = actionRedo as ActionValueSettingChanged;
					Configuration.GetNode ( action.Path, true ).SetValueSetting ( action.Value, action.Setting, action.NewData );
					return action;
				}
				else if ( actionRedo is ActionValueUnitsChanged )
				{
					var action = actionRedo as ActionValueUnitsChanged;
					Configuration.GetNode ( action.Path, true ).SetValueUnits ( action.Value, (SetValueUnitsParams)action.NewData );
					return action;
				}
				else if ( actionRedo is ActionRename )
				{
					var action = actionRedo as ActionRename;
					ActionRenameNode ( action.OldPath, action.NewName );
					return action;
				}
				else if ( actionRedo is ActionMove _ )
				{
					var action = actionRedo as ActionMove;
					ActionMove ( action.ObjectPath, action.NewIndex );
					return action;
				}
				else if ( actionRedo is ActionDrop )
				{
					var action = actionRedo as ActionDrop;
					// Redo moves the node from OldPath to the parent of NewPath, passing -1 as the
					// index.
					ActionDragDrop ( action.OldPath, action.NewPath, -1 );
					return action;
				}
			}

			return null;
		}

		public void ActionAddNode ( string parentPath, NodeHost obj, string name, int index )
		{
			NodeHost parentConfig = Configuration.GetNode ( parentPath, true );
			obj.Name = name;
			// Name is set on the stored obj, but a clone is inserted, so the action's own instance
			// stays out of the tree and can be reused on a later undo or redo.
			parentConfig.AddSubnodeCopy ( (NodeHost)ByteArrayUtil.GetObjectClone(obj), index, null );
		}

		void ActionReplaceNode ( string objectPath, NodeHost oldObject )
		{
			var objectConfig = Configuration.GetNode ( objectPath, true );

			objectConfig.ReplaceNode ( (NodeHost)ByteArrayUtil.GetObjectClone(oldObject), null );
		}

		public void ActionDeleteNode ( string path )
		{
			NodeHost objectConfig = Configuration.GetNode ( path, true );
			objectConfig.Remove();
		}

		public void ActionRenameNode ( string path, string newName )
		{
			NodeHost objectConfig = Configuration.GetNode ( path, true );
			objectConfig.Rename ( newName );
		}

		public void ActionDragDrop ( string currentPath, string newPath, int index )
		{
			// Cuts newPath at its last backslash to get the parent path, e.g. Root\A\B becomes
			// Root\A; a path without a backslash makes Substring throw
			// ArgumentOutOfRangeException.
			newPath = newPath.Substring( 0, newPath.LastIndexOf('\\') );

			NodeHost object2Config = Configuration.GetNode ( currentPath, true );
			NodeHost currentParent = Configuration.GetNode ( currentPath.Substring( 0, currentPath.LastIndexOf('\\') ), true );

			object2Config.Move ( newPath, index );
		}

		public void ActionMove ( string objectPath, int index )
		{
			NodeHost objectConfig = Configuration.GetNode ( objectPath, true );
			// Keeps the node under its current parent and changes only its position to index.
			objectConfig.Move ( objectConfig.Parent.Path, index );
		}

		public void ClearUndoBuffer()
		{
			mUndoBuffer.Flush();
		}

		public string GetUndoText()
		{
			return mUndoBuffer.GetUndoText();
		}

		public string GetRedoText()
		{
			return mUndoBuffer.GetRedoText();
		}
	}

	#region Actions

	/// <summary>
	/// Undo record for a value setting: Undo applies OldData, Redo applies NewData.
	/// </summary>
	public class ActionValueSettingChanged : IAdminAction
	{
		public string Path
		{
			get;
			set;
		}
		public string Value
		{
			get;
			set;
		}

		public object NewData
		{
			get;
			set;
		}

		public object OldData
		{
			get;
			set;
		}

		public string Setting
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "Set value setting (" + ToShortString() + ").";
		}

		public string ToShortString()
		{
			return "Path:" + this.Path + ", Value:" + this.Value + ", Setting: " + this.Setting + ", Data: " + this.NewData;
		}
		public AdminLogSourceType LogType ()
		{
			return AdminLogSourceType.SetValueSetting;
		}
	}

	#endregion
}
