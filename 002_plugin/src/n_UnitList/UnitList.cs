/*
 * Maps full unit names to indices numbered in the order they are added. Lookups pass the name
 * through Link.Resolve first.
 */
namespace n_UnitList
{
	using System.Collections.Generic;

	//元件列表, 元件名为全称, 例如 #.led
	public static class UnitList
	{
		public static int length;
		static Dictionary<string, int> NameDic;

		public static void Init()
		{
			NameDic = new Dictionary<string, int>();
			length = 0;
		}

		public static void Clear()
		{
			NameDic.Clear();
			length = 0;
		}

		public static int Add(string Name)
		{
			// Re-adding a name still uses up a new index and points the name at it, so length
			// counts additions, not distinct names.
			NameDic[Name] = length;
			length++;
			return length - 1;
		}

		//返回元件的索引, 不是元件时返回-1
		public static int GetIndex(string Name)
		{
			int Index;
			if (NameDic.TryGetValue(n_Link.Link.Resolve(Name), out Index)) {
				return Index;
			}
			return -1;
		}
	}
}
