/*
 * Extension helpers used across the program. They cover a reflection-based WinForms design-mode
 * check, lookups of WPF item containers and of the DataGrid row being edited, generators of free
 * numbers that skip values in use or failing a predicate, In and NotIn membership tests, and
 * in-place removal from a list. The overloads that take a set of used values build a set from them
 * and forward to the predicate overloads with "not in the set" as the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace PC_Config_Software.Utility
{
	public static class Extensions {
		public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> kvp, out TKey key, out TValue value) {
			key = kvp.Key;
			value = kvp.Value;
		}

		/// <summary>
		/// Reads the non-public DesignMode property through reflection and ORs it with the result
		/// for each ancestor, so a control counts as in design mode when it or any parent is.
		/// </summary>
		public static bool IsInDesignMode(this System.Windows.Forms.Control control) {
			var isInDesignMode =
				(bool)control
					.GetType()
					.GetProperty("DesignMode", BindingFlags.Instance | BindingFlags.NonPublic)
					.GetValue(control, null);

			if (control.Parent != null) {
				isInDesignMode |= IsInDesignMode(control.Parent);
			}

			return isInDesignMode;
		}

		/// <summary>
		/// Gets the container for the item at a specified index. 
		/// </summary>
		/// <typeparam name="TContainer">The type of container.</typeparam>
		/// <param name="itemsControl">The items control.</param>
		/// <param name="index">The index.</param>
		/// <returns>The container.</returns>
		public static TContainer GetContainerFromIndex<TContainer>(
			this ItemsControl itemsControl, int index)
			where TContainer : System.Windows.DependencyObject
		{
			// ContainerFromIndex returns null for an item whose container has not been generated,
			// for example one scrolled out of a virtualized list, so callers must allow for null.
			return (TContainer)itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
		}

		/// <summary>
		/// Determines whether the specified data grid is editing.
		/// </summary>
		/// <param name="dataGrid">The data grid.</param>
		/// <returns>
		/// true if the specified data grid is editing; otherwise, false.
		/// </returns>
		public static bool IsEditing(this DataGrid dataGrid) {
			return GetEditingRow(dataGrid) != null;
		}

		/// <summary>
		/// Gets the editing row.
		/// </summary>
		/// <param name="dataGrid">The data grid.</param>
		/// <returns>The data grid row that is being edited;
		/// otherwise, null.</returns>
		public static DataGridRow GetEditingRow(this DataGrid dataGrid)
		{
			// Checks the selected row first, since that is usually the one being edited. Only if
			// it is not does the loop scan the other rows, skipping the selected index already
			// tried.
			var selectedIndex = dataGrid.SelectedIndex;
			if (selectedIndex >= 0)
			{
				var row = dataGrid.GetContainerFromIndex<DataGridRow>(selectedIndex);
				if (row != null && row.IsEditing)
				{
					return row;
				}
			}

			for (var i = 0; i < dataGrid.Items.Count; i++)
			{
				if (i == selectedIndex)
				{
					continue;
				}

				var row = dataGrid.GetContainerFromIndex<DataGridRow>(i);
				if (row != null && row.IsEditing)
				{
					return row;
				}
			}

			return null;
		}

		public static IEnumerable<byte?> NextBytes(this IEnumerable<byte> inUse, byte start = 0, bool ascending = true, byte end = 255)
		{
			var hashSet = LanguageExt.Prelude.toSet(inUse);
			return NextBytes(x => !hashSet.Contains(x), start, ascending, end);
		}
		
		/// <summary>
		/// Ascending yields free values from start up to end, excluding end. Descending yields free
		/// values from start down to end + 1. The loop cannot reach below zero for uint, so when
		/// end is 0 the value 0 is tested separately after the loop.
		/// </summary>
		public static IEnumerable<uint?> NextUInts(this Func<uint, bool> isFree, uint start = 0, bool ascending = true, uint end = uint.MaxValue)
		{
			if (ascending)
			{
				for (var i = start; i < end; i++)
				{
					if (isFree(i)) yield return i;
				}
			}
			else
			{
				for (var i = start; i > end; i--)
				{
					if (isFree(i)) yield return i;
				}
				if (end == 0 && isFree(0)) yield return 0;
			}
		}

		public static IEnumerable<ushort?> NextUShorts(this IEnumerable<ushort> inUse, ushort start = 0, bool ascending = true, ushort min = 0, ushort max = ushort.MaxValue)
		{
			var hashSet = LanguageExt.Prelude.toSet(inUse);
			return NextUShorts(x => !hashSet.Contains(x), start, ascending, min, max);
		}
		
		/// <summary>
		/// Ascending excludes end, so with the default 255 the value 255 is never produced.
		/// Descending includes end, and the break at i == end keeps the byte from wrapping from 0
		/// to 255, which would otherwise keep i &gt;= end true forever.
		/// </summary>
		public static IEnumerable<byte?> NextBytes(this Func<byte, bool> isFree, byte start = 0, bool ascending = true, byte end = 255)
		{
			if (ascending)
			{
				for (var i = start; i < end; i++)
				{
					if (isFree(i)) yield return i;
				}
			}
			else
			{
				for (var i = start; i >= end; i--)
				{
					if (isFree(i)) yield return i;
					if (i == end) break;
				}
			}
		}

		/// <summary>
		/// Same shape as the byte version. Ascending stops before max, and descending runs down to
		/// min inclusive, breaking at min so the ushort cannot wrap below zero.
		/// </summary>
		public static IEnumerable<ushort?> NextUShorts(this Func<ushort, bool> isFree, ushort start = 0, bool ascending = true, ushort min = 0, ushort max = ushort.MaxValue)
		{
			if (ascending)
			{
				for (var i = start; i < max; i++)
				{
					if (isFree(i)) yield return i;
				}
			}
			else
			{
				for (var i = start; i >= min; i--)
				{
					if (isFree(i)) yield return i;
					if (i == min) break;
				}
			}
		}

		/// <summary>
		/// Not an extension method, so it must be called as Extensions.NextInts. When descending,
		/// max acts as the inclusive lower bound.
		/// </summary>
		public static IEnumerable<int?> NextInts(Func<int, bool> isFree, int start = 0, bool ascending = true, int max = int.MaxValue)
		{
			if (ascending)
			{
				for (var i = start; i < max; i++)
				{
					if (isFree(i)) yield return i;
				}
			}
			else
			{
				for (var i = start; i >= max; i--)
				{
					if (isFree(i)) yield return i;
				}
			}
		}

		/// <summary>
		/// Compares with IEquatable&lt;T&gt;.Equals against each argument and returns true on the
		/// first match. An empty argument list gives false.
		/// </summary>
		public static bool In<T>(this IEquatable<T> e, params T[] compares)
		{
			return compares.Any(e.Equals);
		}

		public static bool NotIn<T>(this IEquatable<T> e, params T[] compares)
		{
			return !e.In(compares);
		}
		
		public static bool In<T>(this T e, params T[] compares)
		{
			return compares.Any(c => e.Equals(c));
		}

		public static bool NotIn<T>(this T t, params T[] compares)
		{
			return !t.In(compares);
		}

		/// <summary>
		/// The index only advances when the item is kept, because RemoveAt shifts the next item
		/// into slot i. For example, removing 2 from [1,2,2,3] checks index 1 twice and leaves
		/// [1,3].
		/// </summary>
		public static void RemoveWhere<T>(this IList<T> ts, Func<T, bool> predicate)
		{
			var i = 0;
			while (i < ts.Count)
			{
				if (predicate(ts[i]))
				{
					ts.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}
	}
}
