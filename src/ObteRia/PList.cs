using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;

/// <summary>
/// Property lists (Apple plist XML) to and from Hashtables.
/// dict - Hashtable, array - ArrayList, string - string, integer - int, real - float, true/false - bool.
/// </summary>
public static class PList
{
	/// <summary>
	/// Path of a plist shipped with the game: [app path]/Load/Plists/[name].xml
	/// </summary>
	public static string Url(string name)
	{
		return PathUtils.GetAppPath() + "/Load/Plists/" + name + ".xml";
	}

	/// <summary>
	/// Loads the root dict of a plist into the table.
	/// </summary>
	/// <returns>string.Empty on success, else the error text</returns>
	public static string Load(string path, Hashtable into)
	{
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			using (XmlReader reader = XmlReader.Create(path, settings))
			{
				doc.Load(reader);
			}
			XmlElement root = doc.DocumentElement["dict"];
			if (root == null)
				return "No root dict in " + path;
			ReadDict(root, into);
			return string.Empty;
		}
		catch (Exception e)
		{
			return e.Message;
		}
	}

	/// <summary>
	/// Saves the table as the root dict of a plist.
	/// </summary>
	/// <returns>string.Empty on success, else the error text</returns>
	public static string Save(string path, Hashtable data, bool binary)
	{
		try
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter w = XmlWriter.Create(path, settings))
			{
				w.WriteStartDocument();
				w.WriteDocType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null);
				w.WriteStartElement("plist");
				w.WriteAttributeString("version", "1.0");
				WriteValue(w, data);
				w.WriteEndElement();
				w.WriteEndDocument();
			}
			return string.Empty;
		}
		catch (Exception e)
		{
			return e.Message;
		}
	}

	static void ReadDict(XmlElement dict, Hashtable into)
	{
		string key = null;
		foreach (XmlNode node in dict.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
				continue;
			if (node.Name == "key")
				key = node.InnerText;
			else
				into[key] = ReadValue(node);
		}
	}

	static object ReadValue(XmlNode node)
	{
		switch (node.Name)
		{
			case "dict":
				Hashtable dict = new Hashtable();
				ReadDict((XmlElement)node, dict);
				return dict;
			case "array":
				ArrayList array = new ArrayList();
				foreach (XmlNode item in node.ChildNodes)
				{
					if (item.NodeType == XmlNodeType.Element)
						array.Add(ReadValue(item));
				}
				return array;
			case "integer":
				return int.Parse(node.InnerText.Trim(), CultureInfo.InvariantCulture);
			case "real":
				return float.Parse(node.InnerText.Trim(), CultureInfo.InvariantCulture);
			case "true":
				return true;
			case "false":
				return false;
			default:
				return node.InnerText;
		}
	}

	static void WriteValue(XmlWriter w, object val)
	{
		if (val is IDictionary)
		{
			w.WriteStartElement("dict");
			foreach (DictionaryEntry e in (IDictionary)val)
			{
				// A null value has no plist form: the key is left out.
				if (e.Value == null)
					continue;
				w.WriteElementString("key", e.Key.ToString());
				WriteValue(w, e.Value);
			}
			w.WriteEndElement();
		}
		else if (val is string)
			w.WriteElementString("string", (string)val);
		else if (val is bool)
		{
			w.WriteStartElement((bool)val ? "true" : "false");
			w.WriteEndElement();
		}
		else if (val is int || val is long || val is short || val is byte)
			w.WriteElementString("integer", Convert.ToInt64(val).ToString(CultureInfo.InvariantCulture));
		else if (val is float)
			w.WriteElementString("real", ((float)val).ToString(CultureInfo.InvariantCulture));
		else if (val is double)
			w.WriteElementString("real", ((double)val).ToString(CultureInfo.InvariantCulture));
		else if (val is IList)
		{
			w.WriteStartElement("array");
			foreach (object item in (IList)val)
				WriteValue(w, item);
			w.WriteEndElement();
		}
		else
			w.WriteElementString("string", val.ToString());
	}
}
