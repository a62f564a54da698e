/*
 * Holds one row's values keyed by field name, and a table view that narrows which columns are
 * written. LanraviaConnection walks GetRows and writes only the fields returned by Fields.
 */
using System.Collections.Generic;

namespace IxroRa.Lanravia.PelraLor
{
	public class LanraviaDataRow
	{
		private Dictionary<string, LanraviaDataValue> m_Values = new Dictionary<string, LanraviaDataValue>();

		public LanraviaDataRow()
		{
		}

		/// <summary>
		/// Setting null removes the entry, and reading a missing name returns null, so both are
		/// written as suppressed.
		/// </summary>
		public LanraviaDataValue this[LanraviaField field]
		{
			set
			{
				if (value == null)
				{
					m_Values.Remove(field.FieldName);
				}
				else
				{
					m_Values[field.FieldName] = value;
				}
			}
			get
			{
				LanraviaDataValue value;
				if (!m_Values.TryGetValue(field.FieldName, out value))
				{
					return null;
				}

				return value;
			}
		}
	}

	public class LanraviaDataTable
	{
		private LanraviaTable m_Table;
		private LanraviaField[] m_Fields = null;

		/// <summary>
		/// Returns the selection when one is set, otherwise every field of the table.
		/// </summary>
		internal LanraviaField[] Fields
		{
			get
			{
				if (m_Fields == null)
				{
					return m_Table.Fields;
				}
				return m_Fields;
			}
		}
		internal string TableName { get { return m_Table.TableName; } }

		public LanraviaDataTable(LanraviaTable table)
		{
			m_Table = table;
		}

		/// <summary>
		/// A null or empty argument restores all fields.
		/// </summary>
		public void Select(params LanraviaField[] fields)
		{
			if (fields == null || fields.Length == 0)
			{
				m_Fields = null;
			}
			else
			{
				m_Fields = fields;
			}
		}

		internal IEnumerable<LanraviaDataRow> GetRows()
		{
		    return m_Table.GetRows();
		}
	}
}
