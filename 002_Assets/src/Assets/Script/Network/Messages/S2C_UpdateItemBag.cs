/*
 * Defines the item messages: an abstract base for incoming messages, incoming updates for bags,
 * shops, the item mall, cooldowns and single slots, and outgoing requests to use, sell, buy,
 * equip, upgrade, inlay and break down items. Incoming builders either parse a small payload into
 * public fields or hand the whole stream to the SharedItemBag or SharedShopBag singleton and
 * return a marker. Outgoing messages take positional arguments in Builder, keep them in private
 * fields and write them in WriteFields in a fixed order. Screen-locking requests here all report
 * 520 as UnLockedID, which is the MessageID of S2C_UpdateItemGrid.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;
using System;
using System.IO;
namespace Assets.Script.Network.Messages
{
	//S2C_UpdateItemBag
	public abstract class IS2C_Msg : IMessage
	{
		public byte packed;
		public abstract int MessageID { get; }

		protected IS2C_Msg() { }

		/// <summary>
		/// No subclass in these files overrides it, so every message here reports false.
		/// </summary>
		public virtual bool CanDroped
		{
			get
			{
				return false;
			}
		}
	}
	class S2C_UpdateItemBag : IS2C_Msg
	{
		public S2C_UpdateItemBag() {  }
		public override int MessageID
		{
			get
			{
				return 500;
			}
		}
		public static IS2C_Msg Builder(Stream buffer)
		{
			// ReadBagData consumes the payload into the shared bag; the returned message carries
			// no data.
			AutoSingleT<SharedItemBag>.Inst.ReadBagData(buffer);
			return new S2C_UpdateItemBag();
		}

	}

	//C2S_UseItem
	class C2S_UseItem : C2S_Msg_NoLock<C2S_UseItem>
	{
		private int position;
		public C2S_UseItem() {}
		public override int MessageID
		{
			get { return 501; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, position);
		}
		protected override void Builder(params Object[] ps)
		{
			// position must be a boxed int; Builder reads arguments strictly by index.
			position = (int)ps[0];
		}
	}
	//C2S_SellItem
	class C2S_SellItem : C2S_Msg_NoLock<C2S_SellItem>
	{
		private int position;
		private int num;
		public C2S_SellItem() {}
		public override int MessageID
		{
			get { return 502; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, position);
			StreamUtils.Write(stream, num);
		}
		protected override void Builder(params Object[] ps)
		{
			position = (int)ps[0];
			num = (int)ps[1];
		}
	}
	//C2S_BuyItemMall
	class C2S_BuyItemMall : C2S_Msg_NoLock<C2S_BuyItemMall>
	{
		private int goodsId;
		private int num;
		private string friendId;
		public C2S_BuyItemMall() {}
		public override int MessageID
		{
			get { return 503; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, goodsId);
			StreamUtils.Write(stream, num);
			StreamUtils.Write(stream, friendId);
		}
		protected override void Builder(params Object[] ps)
		{
			goodsId = (int) ps[0];
			num = (int) ps[1];
			// friendId comes from an as cast, so a non-string third argument becomes null before
			// it is written.
			friendId = ps[2] as string;
		}
	}

	//C2S_EnOrUnEquip
	class C2S_EnOrUnEquip : C2S_Msg_NoLock<C2S_EnOrUnEquip>
	{
		private int mode;
		private int position;
		public C2S_EnOrUnEquip() {}
		public override int MessageID
		{
			get { return 504; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, mode);
			StreamUtils.Write(stream, position);
		}
		protected override void Builder(params Object[] ps)
		{
			mode = (int)ps[0];
			position = (int)ps[1];
		}
	}

	/// <summary>
	/// Wraps one int as an IWriteField so that an array of them can be passed to the generic
	/// StreamUtils.Write overload used by C2S_EquipIntensify.
	/// </summary>
	class WriteInt32List : IWriteField
	{
		/// <summary>
		/// -1 is only an initial value; the constructor always overwrites it with v.
		/// </summary>
		public int value = -1;
		public WriteInt32List(int v)
		{
			value = v;
		}

		public void Write(Stream s)
		{
			StreamUtils.Write<int>(s, value);
		}
	}
	//C2S_EquipIntensify
	class C2S_EquipIntensify : C2S_Msg_LockScreen<C2S_EquipIntensify>
	{
		private int mode;
		private int eqpIdx;
		private WriteInt32List[] mats;
		public C2S_EquipIntensify() {}
		public override int MessageID
		{
			get { return 505; }
		}
		public override int UnLockedID
		{
			get { return 520; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, mode);
			StreamUtils.Write(stream, eqpIdx);
			// mats is written after mode and eqpIdx through the IWriteField overload, and each
			// element writes its own int.
			StreamUtils.Write<int, WriteInt32List>(stream, mats);
		}
		protected override void Builder(params Object[] ps)
		{
			mode = (int) ps[0];
			eqpIdx = (int) ps[1];
			// ps[2] must be a WriteInt32List[]; a plain int[] fails the as cast and leaves mats
			// null.
			mats = ps[2] as WriteInt32List[];
		}
	}

	//C2S_EquipUnIntensify
	class C2S_EquipUnIntensify : C2S_Msg_LockScreen<C2S_EquipUnIntensify>
	{
		private int mode;
		private int eqpIdx;
		private int bagIdx1;
		private int bagIdx2;
		public C2S_EquipUnIntensify() {}
		public override int MessageID
		{
			get { return 506; }
		}
		public override int UnLockedID
		{
			get { return 520; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, mode);
			StreamUtils.Write(stream, eqpIdx);
			StreamUtils.Write(stream, bagIdx1);
			StreamUtils.Write(stream, bagIdx2);
		}
		protected override void Builder(params Object[] ps)
		{
			// Takes four ints in a fixed order: mode, equipment index, then two bag indexes.
			// Callers must pass all four.
			mode = (int) ps[0];
			eqpIdx = (int)ps[1];
			bagIdx1 = (int)ps[2];
			bagIdx2 = (int) ps[3];
		}
	}

	//C2S_EquipInlay
	class C2S_EquipInlay : C2S_Msg_LockScreen<C2S_EquipInlay>
	{
		private int mode;
		private int bagIdx;
		private int equipIdx;
		private int slotIdx;
		public C2S_EquipInlay() {}
		public override int MessageID
		{
			get { return 507; }
		}
		public override int UnLockedID
		{
			get { return 520; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, mode);
			StreamUtils.Write(stream, bagIdx);
			StreamUtils.Write(stream, equipIdx);
			StreamUtils.Write(stream, slotIdx);
		}
		protected override void Builder(params Object[] ps)
		{
			// Unlike C2S_EquipUnInlay, the bag index comes before the equipment index here, so
			// callers must order their arguments to match.
			mode = (int)ps[0];
			bagIdx = (int)ps[1];
			equipIdx = (int)ps[2];
			slotIdx = (int)ps[3];
		}
	}

	//C2S_EquipUnInlay
	class C2S_EquipUnInlay : C2S_Msg_LockScreen<C2S_EquipUnInlay>
	{
		private int mode;
		private int equipIdx;
		private int slotIdx;
		public C2S_EquipUnInlay() {}
		public override int MessageID
		{
			get { return 508; }
		}
		public override int UnLockedID
		{
			get { return 520; }
		}
		/// <summary>
		/// Sends mode, equipment index and slot index; unlike the inlay request, it carries no bag
		/// index.
		/// </summary>
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, mode);
			StreamUtils.Write(stream, equipIdx);
			StreamUtils.Write(stream, slotIdx);
		}
		protected override void Builder(params Object[] ps)
		{
			mode = (int)ps[0];
			equipIdx = (int)ps[1];
			slotIdx = (int)ps[2];
		}
	}

	//C2S_GemCompose
	class C2S_GemCompose : C2S_Msg_LockScreen<C2S_GemCompose>
	{
		private int mode;
		private int gemId;
		public C2S_GemCompose() {}
		public override int MessageID
		{
			get { return 509; }
		}
		public override int UnLockedID
		{
			get { return 520; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, mode);
			StreamUtils.Write(stream, gemId);
		}
		protected override void Builder(params Object[] ps)
		{
			mode = (int)ps[0];
			gemId = (int)ps[1];
		}
	}

	//C2S_ASpellExchange
	class C2S_ASpellExchange : C2S_Msg_LockScreen<C2S_ASpellExchange>
	{
		private int bagIdx0;
		private int bagIdx1;
		private int bagIdx2;
		private int bagIdx3;
		public C2S_ASpellExchange() {}
		public override int MessageID
		{
			get { return 510; }
		}
		public override int UnLockedID
		{
			get { return 520; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, bagIdx0);
			StreamUtils.Write(stream, bagIdx1);
			StreamUtils.Write(stream, bagIdx2);
			StreamUtils.Write(stream, bagIdx3);
		}
		protected override void Builder(params Object[] ps)
		{
			// Takes four bag indexes, all boxed ints, and writes them in the same order.
			bagIdx0 = (int)ps[0];
			bagIdx1 = (int)ps[1];
			bagIdx2 = (int)ps[2];
			bagIdx3 = (int)ps[3];
		}
	}

	//C2S_EquipOpenSolt
	class C2S_EquipOpenSolt : C2S_Msg_LockScreen<C2S_EquipOpenSolt>
	{
		private int mode;
		private int eqpIdx;
		public C2S_EquipOpenSolt() {}
		public override int MessageID
		{
			get { return 511; }
		}
		public override int UnLockedID
		{
			get { return 520; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, mode);
			StreamUtils.Write(stream, eqpIdx);
		}
		protected override void Builder(params Object[] ps)
		{
			mode = (int)ps[0];
			eqpIdx = (int)ps[1];
		}
	}

	//S2C_UpdateGambleShopBag
	class S2C_UpdateGambleShopBag : IS2C_Msg
	{
		public S2C_UpdateGambleShopBag() {}
		public override int MessageID
		{
			get { return 512; }
		}
		public static IS2C_Msg Builder(Stream buffer)
		{
			// ReadGambleItemsData stores the gamble shop contents in the SharedShopBag singleton;
			// this marker holds none of them.
			AutoSingleT<SharedShopBag>.Inst.ReadGambleItemsData(buffer);
			return new S2C_UpdateGambleShopBag();
		}
	}

	//C2S_BuyGamblItem
	class C2S_BuyGamblItem : C2S_Msg_LockScreen<C2S_BuyGamblItem>
	{
		private int pos;
		public C2S_BuyGamblItem() {}
		public override int MessageID
		{
			get { return 513; }
		}
		public override int UnLockedID
		{
			get { return 520; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, pos);
		}
		protected override void Builder(params Object[] ps)
		{
			pos = (int) ps[0];
		}
	}

	//S2C_ItemMallCanReceiveItemInfo
	class S2C_ItemMallCanReceiveItemInfo : IS2C_Msg
	{
		/// <summary>
		/// Filled from the return value of ReadItemMallCanReceiveItem: keyed by int, with a pair of
		/// floats for each entry as SharedShopBag returns them.
		/// </summary>
		public System.Collections.Generic.Dictionary<int, Assets.Script.Tools.TwoData<float, float>> UpdateList;
		public S2C_ItemMallCanReceiveItemInfo() {}
		public override int MessageID
		{
			get { return 514; }
		}
		public static IS2C_Msg Builder(Stream buffer)
		{
			return new S2C_ItemMallCanReceiveItemInfo
			{
				UpdateList = AutoSingleT<SharedShopBag>.Inst.ReadItemMallCanReceiveItem(buffer),
			};
		}
	}

	//C2S_GottaFreeItemMall
	class C2S_GottaFreeItemMall : C2S_Msg_NoLock<C2S_GottaFreeItemMall>
	{
		private int goodsId;
		public C2S_GottaFreeItemMall() {}
		public override int MessageID
		{
			get { return 515; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, goodsId);
		}
		protected override void Builder(params Object[] ps)
		{
			goodsId = (int) ps[0];
		}
	}

	//S2C_UpdateItemMall
	class S2C_UpdateItemMall : IS2C_Msg
	{
		public S2C_UpdateItemMall() {}
		public override int MessageID
		{
			get { return 516; }
		}
		public static IS2C_Msg Builder(Stream buffer)
		{
			// As with the gamble bag update, the mall contents are stored in SharedShopBag and not
			// on the message.
			AutoSingleT<SharedShopBag>.Inst.ReadItemMallItem(buffer);
			return new S2C_UpdateItemMall();
		}
	}

	//C2S_BuyGambleShopTimes
	class C2S_BuyGambleShopTimes : C2S_Msg_NoLock<C2S_BuyGambleShopTimes>
	{
		/// <summary>
		/// Declares no fields and no Builder of its own.
		/// </summary>
		public C2S_BuyGambleShopTimes() {}
		public override int MessageID
		{
			get { return 517; }
		}
	}

	//S2C_UseItemResult
	class S2C_UseItemResult : IS2C_Msg
	{
		public int itemID;
		public TwoData<int, int>[] items;

		public S2C_UseItemResult() {}
		public override int MessageID
		{
			get { return 518; }
		}

		/// <summary>
		/// The payload is itemID, an int count, then count pairs of item ID and amount. For count 2
		/// the builder reads six ints in all, so a stream of 7, 2, 101, 1, 102, 3 yields itemID 7
		/// and the entries (101,1) and (102,3).
		/// </summary>
		public static IS2C_Msg Builder(Stream buffer)
		{
			var mo = new S2C_UseItemResult();
			StreamUtils.Read(buffer, out mo.itemID);
			int count = 0;
			StreamUtils.Read(buffer, out count);
			// A count of 0 or below leaves items null rather than an empty array, so readers must
			// check for null.
			if (0 < count)
			{
				var list = new System.Collections.Generic.List<TwoData<int, int>>();
				for (int i = 0; i < count; i++)
				{
					int itemid = 0, num = 0;
					StreamUtils.Read(buffer, out itemid);
					StreamUtils.Read(buffer, out num);
					list.Add(new TwoData<int,int>(itemid, num));
				}
				// ToArray fixes the array at exactly count entries.
				mo.items = list.ToArray();
			}
			return mo;
		}
	}

	//S2C_UpdateItemCD
	class S2C_UpdateItemCD : IS2C_Msg
	{
		public TwoData<int, int>[] cds;
		public S2C_UpdateItemCD() { }
		public override int MessageID
		{
			get { return 519; }
		}

		/// <summary>
		/// Uses the same pair layout as S2C_UseItemResult but without a leading item ID; cds stays
		/// null when count is not positive.
		/// </summary>
		public static IS2C_Msg Builder(Stream buffer)
		{
			var mo = new S2C_UpdateItemCD();
			int count = 0;
			StreamUtils.Read(buffer, out count);
			if (0 < count)
			{
				var list = new System.Collections.Generic.List<TwoData<int, int>>();
				for (int i = 0; i < count; i++)
				{
					int itemid = 0, num = 0;
					StreamUtils.Read(buffer, out itemid);
					StreamUtils.Read(buffer, out num);
					list.Add(new TwoData<int, int>(itemid, num));
				}
				mo.cds = list.ToArray();
			}
			return mo;
		}
	}

	class S2C_UpdateItemGrid : IS2C_Msg
	{
		public ItemBaseData Item;
		public S2C_UpdateItemGrid() {}
		public override int MessageID
		{
			get { return 520; }
		}

		public static IS2C_Msg Builder(Stream buffer)
		{
			// ReadSingleItem decodes the item from the stream, and its result is exposed as Item.
			return new S2C_UpdateItemGrid
			{
				Item = AutoSingleT<SharedItemBag>.Inst.ReadSingleItem(buffer),
			};
		}
	}
	class S2C_DeleteItem : IS2C_Msg
	{
		/// <summary>
		/// BagType.max and -1 mark an unset entry; Builder overwrites both with the pair that
		/// DeleteItem returns.
		/// </summary>
		public BagType Bag = BagType.max;
		public short Index = -1;
		public S2C_DeleteItem() {}
		public override int MessageID
		{
			get { return 521; }
		}

		public static IS2C_Msg Builder(Stream buffer)
		{
			var mo = new S2C_DeleteItem();
			// DeleteItem reads the payload and returns a pair whose First and Second go to Bag and
			// Index.
			var ret = AutoSingleT<SharedItemBag>.Inst.DeleteItem(buffer);
			mo.Bag = ret.First;
			mo.Index = ret.Second;
			return mo;
		}

	}

	class C2S_EquipResolve : C2S_Msg_NoLock<C2S_EquipResolve>
	{
		private int index;
		public C2S_EquipResolve() { }
		public override int MessageID
		{
			get { return 522; }
		}
		protected override void WriteFields(Stream stream)
		{
			StreamUtils.Write(stream, index);
		}
		protected override void Builder(params Object[] ps)
		{
			// index must be a boxed int.
			index = (int)ps[0];
		}
	}
}
