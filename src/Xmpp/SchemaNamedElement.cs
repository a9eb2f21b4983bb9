/*
 * Base for named schema items. The XmlDoc constructor stores the namespace, takes the name from
 * aDoc at its current path, reads optional Documentation Summary and LongDescription texts, and
 * then restores the reader's path so that callers iterating siblings keep their place.
 */
namespace Xmpp
{
	using System;
	
	internal abstract class SchemaNamedElement : SettingsBase
	{
	  public SchemaNamedElement()
	  {
	  }
	  public SchemaNamedElement(string aNamespace, XmlDoc aDoc)
	  {
	    namespaceName = aNamespace;
	    name = aDoc.N("Name");
		String lPath = aDoc.GetXPath();
		if (aDoc.TrySetXPath(lPath + "/Documentation/Summary"))
		{
		  summary = aDoc.GetElementText();
		}
		if (aDoc.TrySetXPath(lPath + "/Documentation/LongDescription"))
		{
	      longDescription = aDoc.GetElementText();
		}
	    aDoc.SetXPath(lPath);
	  }
	
	  private String namespaceName = "";
	  public string GetNamespace() 
	  {
		return namespaceName;
	  }
	
	  private String name = "";
	  public string GetName() 
	  {
		return name;
	  }
	  
	  private string longDescription = "";
	  public string GetLongDescription() 
	  {
		return longDescription;
	  }
	
	  public void SetLongDescription(string aValue)
	  {
		longDescription = aValue;
	  }
	  
	  private string summary = "";
	  public string GetSummary() 
	  {
		return summary;
	  }
	
	  public void SetSummary(string aValue)
	  {
		summary = aValue;
	  }
	  
	  /// <summary>
	  /// Strips this element's own namespace and dot, e.g. NW.Product with namespace NW gives
	  /// Product. Other values come back unchanged.
	  /// </summary>
	  internal protected string TrimNamespace(string aValue)
	  {
		if (!DataServiceClient.IsNullOrEmpty(aValue) && !DataServiceClient.IsNullOrEmpty(namespaceName) && aValue.StartsWith(namespaceName + ".")) 
		{
		  aValue = BufferUtil.Substring(aValue, namespaceName.Length + 1);
		}   
		  
		return aValue;
	  }
	}
}
