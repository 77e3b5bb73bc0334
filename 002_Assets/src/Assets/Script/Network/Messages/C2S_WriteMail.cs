/*
 * Encodes a mail send request: target, title and body, then attached gold and silver, rent gold
 * and silver, and finally the attached items. Builder copies its arguments into fields, and
 * WriteFields writes them back in that same order. The request and its result message share id
 * 2202, which is also used as the unlock id.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;


namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// C -> S 写邮件
	/// </summary>
	public class C2S_WriteMail : C2S_Msg_LockScreen<C2S_WriteMail>
	{
		/// <summary>
		/// One attached item, written as two ints: the bag index, then the count.
		/// </summary>
		public class MailItem : IWriteField
		{
			int bagIdx;
			int count;

			public MailItem()
			{

			}

			public void Init(int idx, int c)
			{
				bagIdx = idx;
				count = c;
			}

			public void Write(Stream s)
			{
				s.Write(bagIdx);
				s.Write(count);
			}
		}
		public override int MessageID { get { return 2202; } }

		public override int UnLockedID { get { return 2202; } }

		private string targetId;
		private string title;
		private string msg;

		private int attgold;
		private long attSilver;

		private int rentGold;
		private long rentSilver;

		private MailItem[] items;

		protected override void WriteFields(Stream stream)
		{
			stream.Write(targetId);
			stream.Write(title);
			stream.Write(msg);
			stream.Write(attgold);
			stream.Write(attSilver);
			stream.Write(rentGold);
			stream.Write(rentSilver);
			// With no items, only an int 0 is written in the item list's place.
			if (items == null)
			{
				stream.Write(0);
			}
			else
			{
				stream.Write<int, MailItem>(items);
			}
		}

		protected override void Builder(params object[] ps)
		{
			targetId = ps[0] as string;
			title = ps[1] as string;
			msg = ps[2] as string;
			// The gold values must be boxed ints and the silver values boxed longs, or unboxing
			// throws.
			attgold = (int)ps[3];
			attSilver = (long)ps[4];
			rentGold = (int)ps[5];
			rentSilver = (long)ps[6];

			// ps[7] is optional. If it is absent or the list is empty, items stays null and the
			// zero branch above is used.
			if (ps.Length >= 8)
			{
				var rtns = ps[7] as List<TwoData<short, byte>>;
				if (rtns.Count > 0)
				{
					var rtnMailitems = new List<MailItem>();
					for (int i = 0; i < rtns.Count; ++i)
					{
						var mailItem = new MailItem();
						// The short bag index and byte count from each pair are widened to int,
						// e.g. (12, 3) becomes 12 and 3 as ints.
						mailItem.Init(rtns[i].First, rtns[i].Second);
						rtnMailitems.Add(mailItem);
					}
					items = rtnMailitems.ToArray();
				}
			}
		}
	}
}
