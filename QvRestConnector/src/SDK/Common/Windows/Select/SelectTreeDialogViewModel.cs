using System.Collections.Generic;
using Autofac.Features.AttributeFilters;
using Garvovex.Connectors.SDK.Common.Metadata;
using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.SDK.Common.Windows.Select
{
    /// <summary>
    /// The connection's tables, and the fields checked in the select dialog.
    /// </summary>
    public class SelectTreeDialogViewModel
    {
        public SelectTreeDialogViewModel([KeyFilter("ConnectorMetadata")] ConnectorMetadata metadata)
        {
            Title = metadata.Name;
        }

        public string Title { get; }

        public List<LanraviaTable> Tables { get; set; }

        /// <summary>
        /// The first table with a checked field; null while nothing is checked.
        /// </summary>
        public LanraviaTable SelectedTable { get; private set; }

        public List<LanraviaField> SelectedFields { get; } = new List<LanraviaField>();

        /// <summary>
        /// A SELECT reads one table, so checks in any table but the first one are left out.
        /// </summary>
        public void Check(LanraviaTable table, LanraviaField field)
        {
            SelectedTable = SelectedTable ?? table;
            if (table == SelectedTable)
            {
                SelectedFields.Add(field);
            }
        }
    }
}
