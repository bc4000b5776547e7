// Stand-in for the ObjectListView library over a plain ListView: one row per object, each column's
// text read from the member that its AspectName names.
using System.Collections;
using System.Windows.Forms;

namespace Paravit
{
    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }
    }

    public class FastObjectListView : ListView
    {
        public void AddObjects(ICollection modelObjects)
        {
            foreach (object model in modelObjects)
            {
                ListViewItem item = new ListViewItem { Tag = model };
                for (int i = 0; i < Columns.Count; i++)
                {
                    string text = model.GetType().GetProperty(((OLVColumn)Columns[i]).AspectName).GetValue(model, null) as string;
                    if (i == 0)
                        item.Text = text;
                    else
                        item.SubItems.Add(text);
                }
                Items.Add(item);
            }
        }

        public int SelectedIndex
        {
            get { return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1; }
            set
            {
                SelectedIndices.Clear();
                if (value >= 0)
                    Items[value].Selected = true;
            }
        }
    }
}
