/*
 * Builds entity types and associations from an XmlDoc that is placed on a schema element, reaching
 * child elements through indexed XPath steps. Each of the three constructors saves the doc's
 * current XPath, moves into child elements and sets the XPath back before it returns, so callers
 * sharing one XmlDoc keep their place.
 */
using System;

namespace Xmpp
{
	// Type that encapsulates an OData schema entity element.
	internal sealed class EntityType : ComplexType
	{
		public string[] GetKeyNames() { return this.keyNames; }
		private String[] keyNames = null;
		private ObjectList navigationProperties = new ObjectList();
		
		public ObjectList GetNavigationProperties() { return navigationProperties; } 
		
		public EntityType (String schemaNamespace, XmlDoc doc) : base (schemaNamespace, doc)
		{
			String xpath = doc.GetXPath();
			int index = 1;
			ObjectList keys = new ObjectList();
			// XPath indexes start at 1, and the loop stops at the first index TrySetXPath cannot
			// reach.
			for (; doc.TrySetXPath(xpath + "/Key/PropertyRef[" + index + "]"); index++)
			{
				keys.Add(doc.N("Name"));
			}
			// With no key references, keyNames stays null rather than becoming an empty array.
			if (keys.Size() > 0)
			{
				this.keyNames = new String[keys.Size()];
				int i = 0;
				for (; i < keys.Size(); i++) this.keyNames[i] = (String) keys.ItemAt(i);
			}
			for (index = 1; doc.TrySetXPath(xpath + "/NavigationProperty[" + index + "]"); index++)
			{
				navigationProperties.Add(new NavigationProperty(this.GetNamespace(), doc));
			}
			doc.SetXPath(xpath);
		}
	}
	// Type that encapsulates an EntityType relationship element
	internal sealed class Association : SchemaNamedElement
	{
		private AssociationEnd firstEnd = null;
		private AssociationEnd secondEnd = null;
		public Association (String schemaNamespace, XmlDoc doc) : base (schemaNamespace, doc)
		{
			String xpath = doc.GetXPath();
			doc.SetXPath(xpath + "/End[1]");
			firstEnd = new AssociationEnd(this.GetNamespace(), doc);
			doc.SetXPath(xpath + "/End[2]");
			secondEnd = new AssociationEnd(this.GetNamespace(), doc);
			doc.SetXPath(xpath);
		}
		// Look for the association end with a given name and return it.
		public AssociationEnd GetEnd(string name)
		{
			// Roles are matched case-insensitively against the first end and then the second; a
			// name matching neither returns null.
			if (DataServiceClient.EqualsIgnoreCase(name, firstEnd.R())) return firstEnd;
			if (DataServiceClient.EqualsIgnoreCase(name, secondEnd.R())) return secondEnd;
			return null;
		}
	}
	// Type that encapsulates an Association end element.
	internal sealed class AssociationEnd : SchemaNamedElement
	{
		private String role = "";
		private String type = "";
		private int multiplicity = 0;
		private int onDeleteAction = 0;
		public String R()	{ return role; }
		public String p()	{ return type; }
		public String TypeName()	{ return TrimNamespace(type); }
		public int Multiplicity()	{ return multiplicity; }
		public int OnDeleteAction()	{ return onDeleteAction; }
		public AssociationEnd (String schemaNamespace, XmlDoc doc) : base (schemaNamespace, doc)
		{
			String xpath = doc.GetXPath();
			role = doc.N("Role");
			type = doc.N("Type");
			string multiplicityText = doc.N("Multiplicity");
			// Maps "1" to 1 and "*" to 2; any other text, "0..1" included, gives 0.
			if (DataServiceClient.EqualsIgnoreCase(multiplicityText, "1"))
			{
				multiplicity = 1;
			}
			else if (DataServiceClient.EqualsIgnoreCase(multiplicityText, "*"))
			{
				multiplicity = 2;
			}
			else
			{
				multiplicity = 0;
			}
			// Without an OnDelete child the action stays 0; only "Cascade", in any case, gives 1.
			if (doc.TrySetXPath(doc.GetXPath() + "/OnDelete"))
			{
				string action = doc.N("Action");
				if (DataServiceClient.EqualsIgnoreCase(action, "Cascade"))
				{
					onDeleteAction = 1;
				}
				else
				{
					onDeleteAction = 0;
				}
			}
			doc.SetXPath(xpath);
		}
	}
}
