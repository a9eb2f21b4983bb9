/*
 * Holds a schema complex type. The base constructor reads its name and documentation, each
 * Property child in 1-based order becomes an EdmProperty, and the reader's path is then restored.
 */
namespace Xmpp
{
	using System;
	
	internal class ComplexType : SchemaNamedElement
	{
	  public ObjectList A() 
	  {
		return properties;
	  }
	  private ObjectList properties = new ObjectList();
	
	  public ComplexType(String aNamespace, XmlDoc aDoc) : base(aNamespace, aDoc)
	  {
	    String lPath = aDoc.GetXPath();
	    for (int i = 1; aDoc.TrySetXPath(lPath + "/Property[" + i + "]"); i++)
		{
		  properties.Add(new EdmProperty(GetNamespace(), aDoc));
		}
	
	    aDoc.SetXPath(lPath);
	  }
	}
}
