using System.Globalization;
using System.IO;
using System.Xml;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Writes the columns of a list as XML: a Columns element with one Column element per column,
	/// giving its index, the full name of its data type and, for a bound column, the bound name.
	/// A list with one unbound string column gives
	/// &lt;Columns&gt;&lt;Column Index="0" DataType="System.String" /&gt;&lt;/Columns&gt;.
	/// </summary>
	internal sealed class ColumnsXmlWriter
	{
		internal ColumnsXmlWriter()
		{
		}

		internal string Write(ListColumnCollection columns)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter writer = XmlWriter.Create(text, settings))
			{
				writer.WriteStartElement("Columns");
				for (int i = 0; i < columns.count; i++)
				{
					ListColumn column = columns.items[i];
					writer.WriteStartElement("Column");
					writer.WriteAttributeString("Index", i.ToString(CultureInfo.InvariantCulture));
					writer.WriteAttributeString("DataType", column.DataType.FullName);
					if (column.BoundIndex != -1)
					{
						writer.WriteAttributeString("BoundName", column.BoundName);
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			return text.ToString();
		}
	}
}
