// Stand-in for DevExpress XtraReports and the application framework's reports module, written
// for WINAPP from how the project calls them; not the vendor's code. A layout names the report's
// data type and its columns; the preview lists one row per object with one cell per column.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data.Filtering;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UI
{
    public class ReportColumn
    {
        public string Caption;
        public string Property;
        public string Format;
    }

    /// <summary>A report layout: &lt;Report DataType="..."&gt;&lt;Column Caption="" Property="" Format=""/&gt;...</summary>
    public class XtraReport : Component
    {
        readonly List<ReportColumn> columns = new List<ReportColumn>();
        public string DataTypeName { get; set; }
        public IList<ReportColumn> Columns { get { return columns; } }
        public virtual string DisplayName { get { return DataTypeName; } }
        /// <summary>The objects the report lists.</summary>
        public virtual IEnumerable DataSource { get { return null; } }

        public void LoadLayout(Stream stream)
        {
            XElement root = XElement.Load(stream);
            DataTypeName = (string)root.Attribute("DataType");
            columns.Clear();
            foreach (XElement column in root.Elements("Column"))
                columns.Add(new ReportColumn { Caption = (string)column.Attribute("Caption"), Property = (string)column.Attribute("Property"), Format = (string)column.Attribute("Format") });
        }

        public string SaveLayout()
        {
            return new XElement("Report", new XAttribute("DataType", DataTypeName ?? ""),
                columns.Select(c => new XElement("Column", new XAttribute("Caption", c.Caption ?? ""), new XAttribute("Property", c.Property ?? ""),
                    c.Format == null ? null : new XAttribute("Format", c.Format)))).ToString();
        }

        /// <summary>One row per object, each cell the column's property path read and formatted; an
        /// unset date is empty.</summary>
        public IList<string[]> GetRows()
        {
            List<string[]> rows = new List<string[]>();
            if (DataSource == null) return rows;
            foreach (object item in DataSource)
                rows.Add(columns.Select(c =>
                {
                    object value = new OperandProperty(c.Property).Evaluate(item);
                    return value == null || value.Equals(DateTime.MinValue) ? "" : c.Format != null ? string.Format(CultureInfo.InvariantCulture, c.Format, value) : value.ToString();
                }).ToArray());
            return rows;
        }

        public void ShowPreview()
        {
            Form form = new Form { Text = DisplayName, Width = 900, Height = 500 };
            form.Controls.Add(new ReportPreviewControl { Report = this, Dock = DockStyle.Fill });
            form.Show();
        }
    }

    /// <summary>A plain preview: a read-only grid of the report's rows.</summary>
    public class ReportPreviewControl : DataGridView
    {
        XtraReport report;
        public ReportPreviewControl()
        {
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }
        public XtraReport Report
        {
            get { return report; }
            set
            {
                report = value;
                Columns.Clear();
                foreach (ReportColumn column in report.Columns) Columns.Add(column.Property, column.Caption);
                foreach (string[] row in report.GetRows()) Rows.Add(row);
            }
        }
    }
}

namespace DevExpress.ExpressApp.Reports
{
    public sealed class ReportsModule : ModuleBase { }

    /// <summary>A report over the objects of its data type in an object space.</summary>
    public class XafReport : XtraReport
    {
        public string ReportName { get; set; }
        public ObjectSpace ObjectSpace { get; set; }
        public override string DisplayName { get { return ReportName; } }
        public Type DataType
        {
            get { return DataTypeName == null ? null : DevExpress.Xpo.Session.ResolveType(DataTypeName); }
        }
        public override IEnumerable DataSource
        {
            get { return ObjectSpace == null || DataType == null ? null : ObjectSpace.GetObjects(DataType, null); }
        }
    }
}
