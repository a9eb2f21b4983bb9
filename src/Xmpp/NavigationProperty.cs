/*
 * Holds schema elements read from an XmlDoc: navigation properties, entity sets and properties.
 * Each constructor that takes a doc fills only a few fields from it; the other fields of
 * NavigationProperty start empty or zero and change only through its setters. Clone makes shallow
 * copies, and since every field is a string, int or bool, a copy shares no mutable state.
 */
using System;

// OData NavigationProperty type
namespace Xmpp
{
	internal sealed class NavigationProperty : SchemaNamedElement
	{
		private String relationship = "";
		private String fromRole = "";
		private String fromType = "";
		private String toType = "";
		private int fromMultiplicity = 0;
		private String fromPropertyName = "";
		private int toMultiplicity = 0;
		private String toRole = "";
		private String toPropertyName = "";
		private String navigationName = "";
		private int ordinal = 0;
		private String navigationType = "";
		public NavigationProperty() : base()
		{
		}
		public String GetFromRole()
		{
			return fromRole;
		}
		public String GetFromType()
		{
			return fromType;
		}
		public void SetFromType(String value)
		{
			fromType = value;
		}
		public String GetToType()
		{
			return toType;
		}
		public void SetToType(String value)
		{
			toType = value;
		}
		public int GetFromMultiplicity()
		{
			return fromMultiplicity;
		}
		public void SetFromMultiplicity(int value)
		{
			fromMultiplicity = value;
		}
		public String GetFromPropertyName()
		{
			return fromPropertyName;
		}
		public void SetFromPropertyName(String value)
		{
			fromPropertyName = value;
		}
		public int GetToMultiplicity()
		{
			return toMultiplicity;
		}
		public void SetToMultiplicity(int value)
		{
			toMultiplicity = value;
		}
		public String GetRelationship()
		{
			// Returns the relationship with its namespace trimmed; GetRelationshipName returns the
			// stored text unchanged.
			return base.TrimNamespace(relationship);
		}
		public String GetToRole()
		{
			return toRole;
		}
		public String GetToPropertyName()
		{
			return toPropertyName;
		}
		public void SetToPropertyName(String value)
		{
			toPropertyName = value;
		}
		public String GetNavigationName()
		{
			return navigationName;
		}
		public void SetNavigationName(String value)
		{
			navigationName = value;
		}
		public int GetOrdinal()
		{
			return ordinal;
		}
		public void SetOrdinal(int value)
		{
			ordinal = value;
		}
		public String GetNavigationType()
		{
			return navigationType;
		}
		public void SetNavigationType(String value)
		{
			navigationType = value;
		}
		/// <summary>
		/// Only the relationship and the two roles come from the doc here; the types,
		/// multiplicities and names stay at their defaults until they are set.
		/// </summary>
		public NavigationProperty(String schemaNamespace, XmlDoc doc) : base (schemaNamespace, doc)
		{
			relationship = doc.N("Relationship");
			fromRole = doc.N("FromRole");
			toRole = doc.N("ToRole");
		}
		public String GetRelationshipName()
		{
			return relationship;
		}
		public override Object Clone()
		{
			return MemberwiseClone();
		}
	}
	// OData EntitySet type
	internal sealed class EntitySet : SchemaNamedElement
	{
		private String entityType = "";
		public EntitySet() : base()
		{
		}
		public EntitySet(String schemaNamespace, XmlDoc doc) : base (schemaNamespace, doc)
		{
			entityType = doc.N("EntityType");
		}
		public String GetEntityType()
		{
			return entityType;
		}
		public override Object Clone()
		{
			return MemberwiseClone();
		}
	}
	// Type that encapsulates an OData Property element.
	internal sealed class EdmProperty : SchemaNamedElement
	{
		private String attributeText = "";
		private bool nullable = true;
		private String edmType = "";
		public EdmProperty() : base()
		{
		}
		public String GetAttributeText()
		{
			return this.attributeText;
		}
		public bool IsNullable()
		{
			return nullable;
		}
		public String GetEdmType()
		{
			return edmType;
		}
		public bool IsPrimitive()
		{
			// True for the built-in types, whose names carry the "Edm." prefix.
			return edmType.StartsWith("Edm.");
		}
		public EdmProperty(String schemaNamespace, XmlDoc doc) : base (schemaNamespace, doc)
		{
			// Joins every attribute as name="value" with single spaces between them and none at
			// the end, for example Name="Id" Type="Edm.Int32" Nullable="false". Type and Nullable
			// are found by case-insensitive name.
			int count = doc.GetAttributeCount();
			for (int i = 0; i < count; i++)
			{
				String name = doc.GetAttributeName(i);
				String value = doc.GetAttributeValue(i);
				this.attributeText = this.attributeText + name + "=\"" + value + "\"";
				if (i < count - 1)
					this.attributeText += " ";
				if (DataServiceClient.EqualsIgnoreCase(name, "Type"))
				{
					edmType = value;
				}
				else if (DataServiceClient.EqualsIgnoreCase(name, "Nullable"))
				{
					// When the attribute is absent, nullable stays true; any value other than
					// "true", in any case, makes it false.
					nullable = DataServiceClient.EqualsIgnoreCase(value, "true");
				}
			}
		}
		public override Object Clone()
		{
			return MemberwiseClone();
		}
	}
}
