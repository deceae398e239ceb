using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Util
{
	public static class FMUtil
	{
		// One unit for each power of 1000.
		static readonly string[] shortUnits = { "", "K", "M", "B", "T", "P", "E" };

		// Large numbers are shown with three significant digits, cut (not rounded) and with the
		// unit of their power of 1000: 999, 1.23K, 45.6M, 789B. Numbers below 1000 are shown whole.
		public static string ToShortString(this ulong value)
		{
			if (value < 1000)
				return value.ToString();

			int unit;
			ulong scale;
			ulong step;
			ulong shortValue = GetShortValue(value, out unit, out scale, out step);

			ulong integer = shortValue / scale;
			string result = integer.ToString();

			ulong fraction = (shortValue % scale) / step;
			int digits = integer < 10 ? 2 : (integer < 100 ? 1 : 0);
			if (fraction > 0)
			{
				result += "." + fraction.ToString().PadLeft(digits, '0').TrimEnd('0');
			}

			return result + shortUnits[unit];
		}

		// The number that ToShortString shows, so that what is charged or paid equals what was shown.
		// Example: 1234567 shows "1.23M" and gives 1230000.
		public static ulong GetShortValue(this ulong value)
		{
			if (value < 1000)
				return value;

			int unit;
			ulong scale;
			ulong step;
			return GetShortValue(value, out unit, out scale, out step);
		}

		static ulong GetShortValue(ulong value, out int unit, out ulong scale, out ulong step)
		{
			unit = 0;
			scale = 1;
			while (value / scale >= 1000 && unit < shortUnits.Length - 1)
			{
				scale *= 1000;
				unit++;
			}

			ulong integer = value / scale;
			if (integer < 10)
				step = scale / 100;
			else if (integer < 100)
				step = scale / 10;
			else
				step = scale;

			return value / step * step;
		}

		// A rate that may be fractional: up to `digits` decimals below 1000, else as ToShortString.
		public static string ToShortStringFloat(float value, int digits)
		{
			if (value >= 1000f)
				return ((ulong)value).ToShortString();

			return value.ToString("0." + new string('#', digits));
		}

		// Whole seconds as "mm:ss", or "hh:mm:ss" from one hour on or when isShowHour is set.
		public static string GetStringTime(float time, bool isShowHour)
		{
			int totalSeconds = time > 0f ? (int)time : 0;
			int hours = totalSeconds / 3600;
			int minutes = (totalSeconds % 3600) / 60;
			int seconds = totalSeconds % 60;

			if (isShowHour || hours > 0)
				return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);

			return string.Format("{0:00}:{1:00}", minutes, seconds);
		}

		// Exact integer power.
		public static ulong Pow(int x, int y)
		{
			ulong result = 1;
			for (int i = 0; i < y; i++)
			{
				result *= (ulong)x;
			}
			return result;
		}

		// Adds every T on root and below it, inactive ones included.
		public static void GetAllChilds<T>(ref List<T> list, GameObject root) where T : Component
		{
			if (null == list)
				list = new List<T>();

			list.AddRange(root.GetComponents<T>());

			foreach (Transform child in root.transform)
			{
				GetAllChilds<T>(ref list, child.gameObject);
			}
		}

		// The position on the UI camera's plane that lies over target (moved by addPos in world space)
		// as seen by the world camera.
		public static Vector3 GetUIHudPosition(Transform target, Camera worldCamera, Camera uiCamera, Vector3 addPos)
		{
			Vector3 viewPos = worldCamera.WorldToViewportPoint(target.position + addPos);
			Vector3 uiPos = uiCamera.ViewportToWorldPoint(viewPos);
			uiPos.z = 0f;
			return uiPos;
		}
	}
}
