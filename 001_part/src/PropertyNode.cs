/*
 * Wraps a PropertyModel so that a property can be matched by either accessor's method name and
 * rendered from the generator's accessor methods. FormatAccessors finds each accessor's code block
 * by name, copies its stub body into get or set, and removes that block from the generator.
 */
using System;
using System.Collections;
using System.Reflection;

public class PropertyNode
{
    private PropertyModel property = null;
    public PropertyNode(PropertyModel model)
    {
        property = model;
    }
    /// <summary>
    /// Builds the model from reflection, so accessor names come from the property's get and set
    /// methods.
    /// </summary>
    public PropertyNode(PropertyInfo info)
    {
        property = new PropertyModel(info);
    }

    /// <summary>
    /// True when the name matches either accessor name, ignoring case. Both checks return false
    /// under the removal rule.
    /// </summary>
    public bool MatchesAccessor(string name)
    {
        return (property.HasGetterNamed(name) || property.HasSetterNamed(name));
    }
    public PropertyModel Property
    {
        get
        {
            return property;
        }
    }

    public bool IsIndexer
    {
        get
        {
            return property.IsIndexer;
        }
    }

    public TypeRef ValueType
    {
        get
        {
            // Guards against a null type on the declaration, so callers always receive a type.
            TypeRef TD = property.ValueType;
            if (TD == null)
                TD = TypeRefs.ObjectType;
            return TD;
        }
    }

    /// <summary>
    /// Returns an empty string when removal is configured for a non-indexer that has parameters, or
    /// when neither accessor name resolves to a generator block member. Otherwise it returns the
    /// declaration with the get and set bodies taken from those blocks.
    /// </summary>
    public string FormatAccessors(string indent, ClassGenerator generator)
    {
        if ((ConfigLoader.IsRemoveIndexerProperty && property.Parameters != null
            && !IsIndexer))
            return "";
        System.Text.StringBuilder b = new System.Text.StringBuilder();
        string innerIndent = indent + "  ";

        SymbolEntry accessor = null;
        SymbolEntry declaration = property.declaration;
        b.Append(indent).Append(ModifierText.GetModifierText(declaration.visibility));
        b.Append(DesignerValueFormatter.GetTypeExpression(declaration.dataType));
        if (declaration.IsEffectivelyStatic())
            b.Append(DesignerValueFormatter.BuildArrayRank(declaration.GetSize()));
        b.Append(" ");
        if (property.IsIndexer)
        {
            b.Append("this");
        }
        else
            b.Append(declaration.qualifiedName);
        string argumentList = null;
        ArrayList params_list = property.Parameters;
        if (params_list != null)
        {
            SymbolEntry prmV = null;
            b.Append("[");
            argumentList = "";
            for (int i = 0; i < params_list.Count; i++)
            {
                prmV = (SymbolEntry)(params_list[i]);
                if (prmV.IsGetter())
                    b.Append("ref ");
                b.Append(DesignerValueFormatter.GetTypeExpression(prmV.dataType));
                if (prmV.IsEffectivelyStatic())
                    b.Append(DesignerValueFormatter.BuildArrayRank(prmV.GetSize()));
                b.Append(" ");
                b.Append(prmV.qualifiedName);
                argumentList += prmV.qualifiedName;
                if (i != (params_list.Count - 1))
                {
                    b.Append(", ");
                    argumentList += ", ";
                }
            }
            b.Append("]");
        }
        string read_method_name = property.GetterName;
        string write_method_name = property.SetterName;
        // Looks up both accessors by name. A name can be null when the property has only one
        // accessor.
        SymbolEntry rm_get = generator.FindBlockMember(read_method_name);
        SymbolEntry rm_set = generator.FindBlockMember(write_method_name);
        if((rm_get != null) || (rm_set != null))
        {
            b.Append("\r\n");
            b.Append(indent).Append("{\r\n");
            if(rm_get != null)
            {
                accessor = rm_get;
                // An accessor whose member has no code block is left out of the braces.
                if(accessor.sub != null)
                {
                    b.Append(innerIndent).Append("get {\r\n");
                    b.Append(accessor.sub.BuildStubBody());
                    // Removing the block after copying its body means that method's code is not
                    // emitted a second time as a separate method.
                    generator.RemoveBlock(accessor.sub);
                    b.Append(innerIndent).Append("}\r\n");
                }
            }
            if (rm_set != null)
            {
                accessor = rm_set;
                if (accessor.sub != null)
                {
                    b.Append(innerIndent).Append("set {\r\n");
                    b.Append(accessor.sub.BuildStubBody());
                    generator.RemoveBlock(accessor.sub);
                    b.Append(innerIndent).Append("}\r\n");
                }
            }
            b.Append(indent).Append("}\r\n");
            return b.ToString();
        }
        else
            return "";
    }
}
