/*
 * Generic keyed registry of scene objects, exposed as an auto-created singleton of the concrete
 * manager type T. Objects are stored by key in mObjectList; attaching calls the object's
 * BuildController and detaching calls its DestoryController. Objects that are registered but not
 * attached wait in mNoActiveObjectList until AttachNoActiveObjects retries them. OnObjectChanged
 * reports each add, remove, clear, successful attach and successful detach, passing the default
 * key for attach, detach and clear.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Tools;
using System;

namespace Assets.Script.Objects
{
	public class ObjectManager<T, ObjT, KeyT> : AutoSingleT<T> , IObjectManager<ObjT>
		where ObjT : class, ISceneObject
		where T : AutoSingleT<T>, new()
	{
		public ObjectManager()
			:base()
		{

		}

		public delegate void EventHandler(ObjectChangeType t, KeyT k, ObjT o);
		/// <summary>
		/// 对象变更事件
		/// </summary>
		public event EventHandler OnObjectChanged;

		/// <summary>
		/// 添加对象
		/// </summary>
		protected bool Add(KeyT k, ObjT c, bool attach)
		{
			// A key that holds a non-null object is rejected; a key that holds null is replaced.
			if (mObjectList.ContainsKey(k))
			{
				if (null != mObjectList[k])
				{
					Debug.LogError(string.Format("already has key[{0}] character in list, cannot add this character!", k.ToString()));
					return false;
				}
				mObjectList.Remove( k );
			}
			mObjectList.Add(k, c);
			if (null != OnObjectChanged)
			{
				OnObjectChanged(ObjectChangeType.add, k, c);
			}

			// Objects added without attach, or whose controller could not be built, are queued as
			// inactive.
			if (!attach || null == Attach(c))
			{
				mNoActiveObjectList.Add(c);
			}

			return true;
		}

		/// <summary>
		/// 移除对象
		/// </summary>
		protected bool Remove(KeyT k)
		{
			if (mObjectList.ContainsKey(k))
			{
				if (null == mObjectList[k])
				{
					Debug.LogError(string.Format("already destoryed character from key[{0}], cannot remove from list!", k.ToString()));
					return false;
				}
				var c = mObjectList[k];
				// The controller is torn down before DestroyObject. The remove event fires only
				// after the object has left both lists.
				DetachFromScene(c);
				c.DestroyObject();
        
				mObjectList.Remove(k);
                if( mNoActiveObjectList.Contains(c) )
                {
                    mNoActiveObjectList.Remove(c);
                }

				if (null != OnObjectChanged)
				{
					OnObjectChanged(ObjectChangeType.remove, k, c);
				}
				return true;
			}
			Debug.LogError(string.Format( "this character from key[{0}] list not find, cannot remove!", k.ToString() ));
			return false;
		}

		/// <summary>
		/// 移除对象
		/// </summary>
		protected void RemoveAll()
		{
			// Keys are copied first because Remove changes the dictionary, which cannot be
			// modified while its key collection is being enumerated.
			var keys = new KeyT[mObjectList.Keys.Count];
			(mObjectList.Keys).CopyTo(keys, 0);
			for (int i = 0; i < keys.Length; ++i)
			{				
				Remove(keys[i]);	
			}
			if (null != OnObjectChanged)
			{
				OnObjectChanged(ObjectChangeType.clear, default(KeyT), null);
			}
		}

		/// <summary>
		/// 查找对象
		/// </summary>
		protected ObjT Find(KeyT k)
		{
			if (mObjectList.ContainsKey(k))
			{
				if (null == mObjectList[k])
				{
					Debug.LogError(string.Format("already destoryed character from key[{0}], cannot remove from list!", k.ToString()));
					return null;
				}
				return mObjectList[k];
			}
			return null;
		}

		/// <summary>
		/// 对象数量
		/// </summary>
		public int Count
		{
			get
			{
				return mObjectList.Count;
			}
		}

		/// <summary>
		/// 所有对象数组
		/// </summary>
		public ObjT[] AllObjs
		{
			get
			{
				var retPlayers = new List<ObjT>();
				foreach (var v in mObjectList.Values)
				{
					retPlayers.Add(v);
				}
				return retPlayers.ToArray();
			}
		}

		/// <summary>
		/// 引入对象
		/// </summary>
		protected ObjT Attach(object o)
		{
			// An argument whose runtime type is exactly KeyT is treated as a key and looked up;
			// anything else is cast to ObjT. A failed lookup or cast yields null, which
			// AttachToScene logs. Attach does not remove the object from mNoActiveObjectList.
			if (o.GetType() == typeof(KeyT))
			{
				var k = (KeyT)o;

				var c = Find(k);

				return AttachToScene(c);
			}

			var target = o as ObjT;
			var c0 = AttachToScene(target);
			return c0;
		}

		/// <summary>
		/// 是否引入
		/// </summary>
		public bool Attached(ObjT c)
		{
			// Only membership in the inactive list is checked, so an object never added to this
			// manager also reports true.
			return !mNoActiveObjectList.Contains(c);
		}

		protected ObjT AttachToScene(ObjT c)
		{
			if (null == c)
			{
				Debug.LogError(string.Format("cannot attach null object to scene!"));
				return null;
			}

			if( !c.BuildController() )
			{
				return null;
			}

			if (null != OnObjectChanged)
			{
				OnObjectChanged(ObjectChangeType.attach, default(KeyT), c);
			}
			return c;
		}

		/// <summary>
		/// 移出对象
		/// </summary>
		protected ObjT Detach(object o)
		{
			if (o.GetType() == typeof(KeyT))
			{
				KeyT k = (KeyT)o;
				ObjT c = Find(k);

				o = c;
			}

			ObjT target = o as ObjT;
			var c0 = DetachFromScene(target);
			// A successful detach queues the object as inactive only once, so
			// AttachNoActiveObjects can attach it again later.
			if (null != c0 && !mNoActiveObjectList.Contains(c0))
			{
				mNoActiveObjectList.Add(c0);
			}
			return c0;
		}

		protected ObjT DetachFromScene(ObjT c)
		{
			if (null == c)
			{
				Debug.LogError(string.Format("cannot detach null object from scene!"));
				return null;
			}

			if (!c.DestoryController())
			{
				return null;
			}

			if (null != OnObjectChanged)
			{
				OnObjectChanged(ObjectChangeType.detach, default(KeyT), c);
			}
			return c;
		}

		public void AttachNoActiveObjects()
		{
			List<ObjT> lstAgainNotActives = null;
			for (int i = 0; i < mNoActiveObjectList.Count; ++i)
			{
				var no = mNoActiveObjectList[i];
				// An object counts as attached only when Attach returns the same instance. The
				// others are collected and become the new inactive list, so failed objects stay
				// queued for the next call.
				var r = no == Attach(no);
				if (!r)
				{
					if (null == lstAgainNotActives)
					{
						lstAgainNotActives = new List<ObjT>();
					}
					lstAgainNotActives.Add(no);
				}
			}
			mNoActiveObjectList.Clear();
			if (null != lstAgainNotActives)
			{
				var ids = new ObjT[lstAgainNotActives.Count];
				lstAgainNotActives.CopyTo(ids);
				mNoActiveObjectList.Clear();
				mNoActiveObjectList.AddRange(ids);
			}
		}

		private Dictionary<KeyT, ObjT> mObjectList = new Dictionary<KeyT, ObjT>();

		private List<ObjT> mNoActiveObjectList = new List<ObjT>();
	}
}
