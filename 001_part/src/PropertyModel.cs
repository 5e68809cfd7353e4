/*
 * Models one property of a class being generated and renders it as C# source text. A model is
 * built either from a reflection PropertyInfo or from an existing SymbolEntry, which it links back
 * to through symbol.modifiers. Callers then fill in accessor symbols, accessor names, parameters
 * and overrides through the properties and AddParameter, and afterwards ask for text.
 * FormatProperty is the main renderer: it hands off to FormatIndexer when generator.Kind is 3 and
 * returns an empty string when ConfigLoader.IsRemoveIndexerProperty applies to a non-indexer
 * property with parameters. FormatPropertyPlain renders without a generator and looks accessors up
 * by name among the declaration's sibling symbols.
 */
using System;
using System.Collections;
using System.Reflection;

public class PropertyModel
{
        /// <summary>
        /// Carries the property's name, type, visibility and leading suffix text, and every
        /// renderer reads from it.
        /// </summary>
        public SymbolEntry declaration; // prop_name
        /// <summary>
        /// Accessor symbol for the get side. When it is null but getterName is set, the renderers
        /// emit a method call by name instead.
        /// </summary>
        private SymbolEntry getter; // read_method
        private SymbolEntry setter; // write_method
        /// <summary>
        /// A non-null name is what makes FormatProperty and FormatPropertyPlain emit a get accessor
        /// at all, and ClearAccessors nulls it to suppress that accessor.
        /// </summary>
        private string getterName; // read_method_name
        private string setterName; // write_method_name
        /// <summary>
        /// When set, this text replaces the argument list built from the parameters in every
        /// generated accessor call or index expression.
        /// </summary>
        private string indexArgument; // parameter_names
        /// <summary>
        /// Copied into the getter symbol's prefix just before the get accessor is rendered.
        /// </summary>
        private string valueOverride; // type_param_values
        private string cachedText; // class_decl_type_params
        /// <summary>
        /// When true, the declaration prints "this" instead of the property name, and the removal
        /// rule for parameterized properties does not apply.
        /// </summary>
        private bool isIndexer; // is_default_property (Array)
        /// <summary>
        /// Changes where an inherited property takes its type from, and lets it forward missing
        /// accessors to base.
        /// </summary>
        private bool isInherited = false;
        private PropertyInfo propertyInfo; // reflection info
        /// <summary>
        /// Set only by AddParameter and never reset, so it stays true once any parameter has been
        /// added.
        /// </summary>
        private bool hasParameters = false;
        /// <summary>
        /// Stays null until the first AddParameter call, and null means no bracketed parameter list
        /// is rendered.
        /// </summary>
        private ArrayList parameters;

        /// <summary>
        /// Takes the name and type from reflection and the accessor method names from its get and
        /// set methods. Passing true includes non-public accessors. The accessor symbols are left
        /// null, so rendering calls the accessors by these names.
        /// </summary>
        public PropertyModel(PropertyInfo info)
        {
                propertyInfo = info;
                declaration = new SymbolEntry(info.Name);
                declaration.dataType = DataTypeMap.GetTypeDataType(info.PropertyType);

        // Any exception from reflection is swallowed, which leaves the affected name null, and a
        // null name means that accessor is not rendered.
        try
        {
            MethodInfo mi = null;
            if(info.CanRead)
            {
                // For a property named Count, the .NET getter method is usually named get_Count,
                // and that name is what gets stored.
                mi = info.GetGetMethod(true);
                if(mi != null)
                {
                    getterName = mi.Name;
                }
            }
            if(info.CanWrite)
            {
                mi = info.GetSetMethod(true);
                if(mi != null)
                {
                    setterName = mi.Name;
                }
            }
        }
        catch (Exception ){}

        // Only the name "Item", the default indexer name, marks an indexer. The field is set
        // directly here, so declaration.isHidden is left unchanged, unlike when the IsIndexer
        // setter is used.
        if (info.Name.Equals("Item"))
                        isIndexer = true;
                setter = null;
                getter = null;
                parameters = null;
                cachedText = null;
                valueOverride = null;
        }

        /// <summary>
        /// Wraps an existing symbol and registers this model as its modifiers, so the symbol can
        /// reach its property model. All accessor and parameter state starts empty for the caller
        /// to fill in.
        /// </summary>
        public PropertyModel(SymbolEntry symbol)
        {
                declaration = symbol;
                symbol.modifiers = this;
                indexArgument = null;
                getterName = null;
                valueOverride = null;
                cachedText = null;
                setterName = null;
                parameters = null;
                isIndexer = false;
                getter = null;
                setter = null;
                hasParameters = false;
        }

        /// <summary>
        /// An exact, case-sensitive comparison on the original name, unlike the case-insensitive
        /// accessor-name checks further down.
        /// </summary>
        public bool MatchesName(string name)
        {
                return declaration.originalName.Equals(name);
        }

        /// <summary>
        /// Renders the auto-property form "Type Name[params] { get; set; }" without modifier text.
        /// For an int-typed Count with both accessors and indent "  ", the result is "  int Count
        /// {", then "    get;", "    set;" and "  }". Each accessor present has its code block
        /// removed from the generator.
        /// </summary>
        public string FormatIndexer(string indent, ClassGenerator generator)
        {
                System.Text.StringBuilder b = new System.Text.StringBuilder();

                // Any "U_K_N_O_W_N " marker in the suffix is replaced by the current indent, so
                // the suffix lines up with the declaration that follows it.
                if (declaration.suffix != null)
                        b.Append(declaration.suffix.Replace("U_K_N_O_W_N ", indent));
                b.Append(indent);
                b.Append(DesignerValueFormatter.GetTypeExpression(declaration.dataType));
                // When IsEffectivelyStatic is true, an array rank built from GetSize is added to
                // the type.
                if (declaration.IsEffectivelyStatic())
                        b.Append(DesignerValueFormatter.BuildArrayRank(declaration.GetSize()));
                b.Append(" ");
        if (isIndexer) {
                        b.Append("this");
                }
        else
                        b.Append(declaration.qualifiedName);
                string argumentList = null;
                // Each parameter is printed as type and name. A parameter whose IsGetter is true
                // gets a "ref " prefix.
                if (parameters != null)
        {
                        SymbolEntry prmV = null;
            b.Append("[");
            argumentList = "";         
            for(int i=0; i < parameters.Count; i++)
            {
                            prmV = (SymbolEntry)parameters[i];
                            if(prmV.IsGetter())
                                b.Append("ref ");
                            b.Append(DesignerValueFormatter.GetTypeExpression(prmV.dataType));
                            if(prmV.IsEffectivelyStatic())
                                b.Append(DesignerValueFormatter.BuildArrayRank(prmV.GetSize()));
                            b.Append(" ");
                            b.Append(prmV.qualifiedName);
                            argumentList += prmV.qualifiedName;
                if(i != (parameters.Count-1))
                {
                                b.Append(", ");
                                argumentList += ", ";
                }
            }
            b.Append("]");
                }

                b.Append(" {\r\n");
                SymbolEntry accessor = null;
                // Only the presence of a symbol matters for the "get;" line. The block removal
                // also needs the symbol's sub to be non-null.
                if (getter != null)
                {
            b.Append(indent + "  get;\r\n");
            accessor = getter;
                    if(accessor != null && accessor.sub != null)
                        generator.RemoveBlock(accessor.sub);
                }
                if (setter != null)
                {
                        b.Append(indent + "  set;\r\n");
                        accessor = setter;
                    if(accessor != null && accessor.sub != null)
                        generator.RemoveBlock(accessor.sub);
                }

                b.Append(indent + "}\r\n");
                return b.ToString();
        }

        /// <summary>
        /// Checks three things in order. Removable parameterized properties produce no text,
        /// generators of Kind 3 get the auto-property form, and inherited properties take their
        /// type from an accessor first. After that it writes the declaration and full accessor
        /// bodies.
        /// </summary>
        public string FormatProperty(string indent, ClassGenerator generator)
        {
                if (ConfigLoader.IsRemoveIndexerProperty && hasParameters
                    && !isIndexer)
                {
                        // The property itself contributes no text. Instead, each accessor's
                        // emitter gets Member.visibility set to 1.
                        if (setter != null)
                        {
                                CodeEmitter emitter = setter.sub;
                                if (emitter != null)
                                        emitter.Member.visibility = 1;
                        }
                        if (getter != null)
                        {
                                CodeEmitter emitter = getter.sub;
                                if (emitter != null)
                                        emitter.Member.visibility = 1;
                        }
                        return "";
                }
                if (generator.Kind == 3)
                        return FormatIndexer(indent, generator);
                // The type is recomputed from the accessors. The getter's data type is used first;
                // otherwise the setter's last argument is used. For a setter with arguments
                // (index, value), that is the type of value. The type is cloned, not shared.
                if (IsInherited)
                {
                        if (getter != null)
                        {
                                declaration.dataType = getter.dataType.Clone();
                        }
                        else if (setter != null && setter.arguments != null && setter.arguments.Count > 0)
                        {
                                SymbolEntry lastArgument = (SymbolEntry)(setter.arguments[setter.arguments.Count - 1]);
                                declaration.dataType = lastArgument.dataType.Clone();
                        }
                }
                System.Text.StringBuilder b = new System.Text.StringBuilder();
                // Accessor lines are indented two spaces deeper than the declaration, and accessor
                // bodies four spaces deeper.
                string innerIndent = indent + "  ";
                string bodyIndent = indent + "    ";

                SymbolEntry accessor = null;
                if (declaration.suffix != null)
                        b.Append(declaration.suffix.Replace("U_K_N_O_W_N ", indent));
                b.Append(indent).Append(ModifierText.GetModifierText(declaration.visibility));
                b.Append(DesignerValueFormatter.GetTypeExpression(declaration.dataType));
                if (declaration.IsEffectivelyStatic())
                        b.Append(DesignerValueFormatter.BuildArrayRank(declaration.GetSize()));
                b.Append(" ");
                if (isIndexer)
                {
                        b.Append("this");
                }
                else
                        b.Append(declaration.qualifiedName);
                // Holds the comma-separated parameter names, for example "a, b" for parameters a
                // and b. It stays null when there are no parameters, which the accessor code uses
                // to choose the plain form.
                string argumentList = null;
                if (parameters != null)
                {
                        SymbolEntry prmV = null;
                        b.Append("[");
                        argumentList = "";
                        for (int i = 0; i < parameters.Count; i++)
                        {
                                prmV = (SymbolEntry)parameters[i];
                                if (prmV.IsGetter())
                                        b.Append("ref ");
                                b.Append(DesignerValueFormatter.GetTypeExpression(prmV.dataType));
                                if (prmV.IsEffectivelyStatic())
                                        b.Append(DesignerValueFormatter.BuildArrayRank(prmV.GetSize()));
                                b.Append(" ");
                                b.Append(prmV.qualifiedName);
                                argumentList += prmV.qualifiedName;
                                if (i != (parameters.Count - 1))
                                {
                                        b.Append(", ");
                                        argumentList += ", ";
                                }
                        }
                        b.Append("]");
                }
                // With neither accessor name set, the declaration is closed with ";" and has no
                // body.
                if (getterName != null || setterName != null)
                {
                        b.Append("\r\n");
                        b.Append(indent).Append("{\r\n");
                        if (getterName != null)
                        {
                                accessor = getter;
                                if (accessor != null)
                                {
                                        // This writes into the getter symbol itself, so the prefix
                                        // stays on that symbol after this call.
                                        if (valueOverride != null)
                                                accessor.prefix = valueOverride;
                                        b.Append(innerIndent).Append("get {\r\n");
                                        // With a block, the block builds the whole return
                                        // statement from the arguments. Without one, the accessor
                                        // symbol is read as a member, indexed by the arguments if
                                        // there are any.
                                        if (accessor.sub != null)
                                        {
                                                b.Append(bodyIndent);
                                                b.Append(accessor.sub.BuildReturnCall(indexArgument != null ? indexArgument : argumentList));
                                        }
                                        else
                                        {
                                                b.Append(bodyIndent).Append("return ").Append(accessor.qualifiedName);
                                                if (indexArgument != null)
                                                        b.Append("[").Append(indexArgument).Append("];\r\n");
                                                else if (argumentList != null)
                                                        b.Append("[").Append(argumentList).Append("];\r\n");
                                                else
                                                        b.Append(";\r\n");
                                        }
                                        b.Append(innerIndent).Append("}\r\n");
                                }
                                else
                        {
                                        b.Append(innerIndent).Append("get {\r\n");
                                        b.Append(bodyIndent).Append("return ").Append(getterName);
                                        if (indexArgument != null)
                                                b.Append("(").Append(indexArgument).Append(");\r\n");
                                        else if (argumentList != null)
                                                b.Append("(").Append(argumentList).Append(");\r\n");
                                        else
                                                b.Append("();\r\n");
                                        b.Append(innerIndent).Append("}\r\n");
                                }
                        }
                        else if (IsInherited && generator.HasReaderInBase(declaration.originalName))
                        {
                                b.Append(innerIndent).Append("get {\r\n");
                                b.Append(bodyIndent).Append("return base.").Append(declaration.qualifiedName);
                                if (indexArgument != null)
                                        b.Append("[").Append(indexArgument).Append("];\r\n");
                                else if (argumentList != null)
                                        b.Append("[").Append(argumentList).Append("];\r\n");
                                else
                                        b.Append(";\r\n");
                                b.Append(innerIndent).Append("}\r\n");
                        }
                        if (setterName != null)
                        {
                                accessor = setter;
                                if (accessor != null)
                                {
                                        b.Append(innerIndent).Append("set {\r\n");
                                        if (accessor.sub != null)
                                        {
                                                // The block call gets the index arguments followed
                                                // by value. For argumentList "i" that is "i, value";
                                                // with no parameters it is just "value".
                                                string rep_params = indexArgument != null ? indexArgument : argumentList;
                                                if (rep_params == null)
                                                {
                                                        rep_params = "value";
                                                }
                                                else
                                                {
                                                        rep_params = rep_params + ", value";
                                                }
                                                b.Append(bodyIndent);
                                                b.Append(accessor.sub.BuildCall(rep_params));
                                        }
                                        else
                                        {
                                                b.Append(bodyIndent).Append(accessor.qualifiedName);
                                                if (indexArgument != null)
                                                        b.Append("[").Append(indexArgument).Append("] = value;\r\n");
                                                else if (argumentList != null)
                                                        b.Append("[").Append(argumentList).Append("] = value;\r\n");
                                                else
                                                        b.Append(" = value;\r\n");
                                        }
                                        b.Append(innerIndent).Append("}\r\n");
                                }
                                else
                        {
                                        b.Append(innerIndent).Append("set {\r\n");
                                        b.Append(bodyIndent).Append(setterName);
                                        if (indexArgument != null)
                                                b.Append("(").Append(indexArgument).Append(", value);\r\n");
                                        else if (argumentList != null)
                                                b.Append("(").Append(argumentList).Append(", value);\r\n");
                                        else
                                                b.Append("(value);\r\n");
                                        b.Append(innerIndent).Append("}\r\n");
                                }
                        }
                        else if (IsInherited && generator.HasWriterInBase(declaration.originalName))
                        {
                                b.Append(innerIndent).Append("set {\r\n");
                                b.Append(bodyIndent).Append("     base.").Append(declaration.qualifiedName);
                                if (indexArgument != null)
                                        b.Append("[").Append(indexArgument).Append("] = value;\r\n");
                                else if (argumentList != null)
                                        b.Append("[").Append(argumentList).Append("] = value;\r\n");
                                else
                                        b.Append(" = value;\r\n");
                                b.Append(innerIndent).Append("}\r\n");
                        }
                        b.Append(indent).Append("}\r\n");
                }
                else
                        b.Append(";\r\n");
                return b.ToString();
        }

        /// <summary>
        /// This renderer does not use the getter and setter fields or a generator. It has no suffix
        /// and no array rank. It finds each accessor by name through SymbolTable.FindNode, starting
        /// at the first child of the declaration's parent scope, so ParentScope must be set.
        /// </summary>
        public string FormatPropertyPlain(string indent)
        {
                System.Text.StringBuilder b = new System.Text.StringBuilder();
                string innerIndent = indent + "  ";
                string bodyIndent = indent + "    ";

                SymbolEntry accessor = null;
                b.Append(indent).Append(ModifierText.GetModifierText(declaration.visibility)).Append(DesignerValueFormatter.GetTypeExpression(declaration.dataType));
                b.Append(" ");
        if (isIndexer) {
                        b.Append("this");
                }
        else
                        b.Append(declaration.qualifiedName);
                string argumentList = null;
                if (parameters != null)
        {
                        SymbolEntry prmV = null;
            b.Append("[");
            argumentList = "";
            for(int i=0; i < parameters.Count; i++)
            {
                            prmV = (SymbolEntry)parameters[i];
                            if(prmV.IsGetter())
                                b.Append("ref ");
                            b.Append(DesignerValueFormatter.GetTypeExpression(prmV.dataType));
                            if(prmV.IsEffectivelyStatic())
                                b.Append(DesignerValueFormatter.BuildArrayRank(prmV.GetSize()));
                            b.Append(" ");
                            b.Append(prmV.qualifiedName);
                            argumentList += prmV.qualifiedName;
                if(i != (parameters.Count-1))
                {
                                b.Append(", ");
                                argumentList += ", ";
                }
            }
            b.Append("]");
                }
                if (getterName != null || setterName != null)
                {
                        b.Append("\r\n");
                        b.Append(indent).Append("{\r\n");
                        if (getterName != null)
                        {
                                // The symbol is looked up again on every call. A symbol that has a
                                // code block is rendered as a method call; one without a block is
                                // rendered as a member access.
                                accessor = SymbolTable.FindNode(declaration.ParentScope.FirstChild, getterName);
                                if (accessor != null)
                        {
                                        if (valueOverride != null)
                                                accessor.prefix = valueOverride;
                                        b.Append(innerIndent).Append("get {\r\n");
                            // For example, with argumentList "i" a symbol with a block gives
                            // "return Name(i);", and one without gives "return Name[i];".
                            if(accessor.sub != null)
                            {
                                            b.Append(bodyIndent).Append("return ").Append(accessor.qualifiedName);
                                            if (indexArgument != null)
                                                    b.Append("(").Append(indexArgument).Append(");\r\n");
                                            else if (argumentList != null)
                                                    b.Append("(").Append(argumentList).Append(");\r\n");
                                            else
                                                    b.Append("();\r\n");
                            }
                            else
                            {
                                            b.Append(bodyIndent).Append("return ").Append(accessor.qualifiedName);
                                            if (indexArgument != null)
                                                    b.Append("[").Append(indexArgument).Append("];\r\n");
                                            else if (argumentList != null)
                                                    b.Append("[").Append(argumentList).Append("];\r\n");
                                            else
                                                    b.Append(";\r\n");
                            }
                                        b.Append(innerIndent).Append("}\r\n");
                                }
                                else if (accessor == null)
                        {
                                        b.Append(innerIndent).Append("get {\r\n");
                                        b.Append(bodyIndent).Append("return ").Append(getterName);
                                        if (indexArgument != null)
                                                b.Append("(").Append(indexArgument).Append(");\r\n");
                                        else if (argumentList != null)
                                                b.Append("(").Append(argumentList).Append(");\r\n");
                                        else
                                                b.Append("();\r\n");
                                        b.Append(innerIndent).Append("}\r\n");
                                }
                        }
                        if (setterName != null)
                        {
                                accessor = SymbolTable.FindNode(declaration.ParentScope.FirstChild, setterName);
                                // A setter with a block is called with the arguments followed by
                                // value. Without a block it is assigned, for example "Name[i] =
                                // value;".
                                if (accessor != null)
                                {
                                        b.Append(innerIndent).Append("set {\r\n");
                                        if (accessor.sub != null)
                                        {
                                                b.Append(bodyIndent).Append(accessor.qualifiedName);
                                                if (indexArgument != null)
                                                        b.Append("(").Append(indexArgument).Append(", value);\r\n");
                                                else if (argumentList != null)
                                                        b.Append("(").Append(argumentList).Append(", value);\r\n");
                                                else
                                                        b.Append("(value);\r\n");
                                        }
                                        else
                                        {
                                                b.Append(bodyIndent).Append(accessor.qualifiedName);
                                                if (indexArgument != null)
                                                        b.Append("[").Append(indexArgument).Append("] = value;\r\n");
                                                else if (argumentList != null)
                                                        b.Append("[").Append(argumentList).Append("] = value;\r\n");
                                                else
                                                        b.Append(" = value;\r\n");
                                        }
                                        b.Append(innerIndent).Append("}\r\n");
                                }
                                else if (accessor == null)
                        {
                                        b.Append(innerIndent).Append("set {\r\n");
                                        b.Append(bodyIndent).Append(setterName);
                                        if (indexArgument != null)
                                                b.Append("(").Append(indexArgument).Append(", value);\r\n");
                                        else if (argumentList != null)
                                                b.Append("(").Append(argumentList).Append(", value);\r\n");
                                        else
                                                b.Append("(value);\r\n");
                                        b.Append(innerIndent).Append("}\r\n");
                                }
                        }
                        b.Append(indent).Append("}\r\n");
                }
                else
                        b.Append(";\r\n");
                return b.ToString();
        }

        /// <summary>
        /// Setting this to null removes the get accessor from FormatProperty and
        /// FormatPropertyPlain output.
        /// </summary>
        public string GetterName
        {
                get
                {
                        return getterName;
                }
                set
                {
                        getterName = value;
                }
        }


        /// <summary>
        /// Setting this to null removes the set accessor from the full renderers' output.
        /// </summary>
        public string SetterName
        {
                get
                {
                        return setterName;
                }
                set
                {
                        setterName = value;
                }
        }


        /// <summary>
        /// This overrides the argument list from the parameters in every accessor expression.
        /// Callers should set it before rendering.
        /// </summary>
        public string IndexArgument
        {
                get
                {
                        return indexArgument;
                }
                set
                {
                        indexArgument = value;
                }
        }


        /// <summary>
        /// Applied to the getter symbol's prefix during rendering, and only when the getter symbol
        /// exists.
        /// </summary>
        public string ValueOverride
        {
                get
                {
                        return valueOverride;
                }
                set
                {
                        valueOverride = value;
                }
        }

        public string CachedText
        {
                get
                {
                        return cachedText;
                }
                set
                {
                        cachedText = value;
                }
        }


        /// <summary>
        /// The setter also mirrors the value into declaration.isHidden, so the declaration is
        /// hidden exactly when this model is an indexer.
        /// </summary>
        public bool IsIndexer
        {
                get
                {
                        return isIndexer;
                }
                set
                {
                        isIndexer = value;
                        declaration.isHidden = value;
                }
        }


        /// <summary>
        /// Read by FormatProperty to choose the type source and the base forwarding. The default is
        /// false.
        /// </summary>
        public bool IsInherited
        {
                get
                {
                        return isInherited;
                }
                set
                {
                        isInherited = value;
                }
        }

        /// <summary>
        /// Parameters are kept in call order, and that order is used in the declaration and in the
        /// argument list. Calling this also switches on the removal rule for non-indexers.
        /// </summary>
        public void AddParameter(SymbolEntry parameter)
        {
                hasParameters = true;
                if (parameters == null)
                        parameters = new System.Collections.ArrayList();
                parameters.Add(parameter);
        }

        /// <summary>
        /// This is the live list, not a copy, and it is null until AddParameter has been called.
        /// </summary>
        public System.Collections.ArrayList Parameters
        {
                get
                {
                        return parameters;
                }
        }


        public SymbolEntry Getter
        {
                get
                {
                        return getter;
                }
                set
                {
                        getter = value;
                }
        }

        /// <summary>
        /// Acts only under the removal rule: the property is parameterized, not an indexer, and
        /// removal is configured. It clears getter.isSealed and setter.isAbstract, and nulls both
        /// names so no accessor body is rendered. Otherwise nothing changes.
        /// </summary>
        public void ClearAccessors()
        {
                if (ConfigLoader.IsRemoveIndexerProperty && hasParameters
                        && !isIndexer)
                {
                        if (getter != null)
                                getter.isSealed = false;
                        if (setter != null)
                                setter.isAbstract = false;
                        getterName = null;
                        setterName = null;
                }
        }

        /// <summary>
        /// The comparison ignores case through ToLower, so "GET_COUNT" matches "get_Count". It
        /// returns false when no getter name is set or the removal rule applies. The name must be
        /// non-null once a getter name exists.
        /// </summary>
        public bool HasGetterNamed(string name)
        {
                if (getterName == null)
                        return false;
                if (ConfigLoader.IsRemoveIndexerProperty && hasParameters
                        && !isIndexer)
                        return false;
                if (name.ToLower().Equals(getterName.ToLower()))
                        return true;
                return false;
        }

        /// <summary>
        /// Same rules as HasGetterNamed, applied to the setter name.
        /// </summary>
        public bool HasSetterNamed(string name)
        {
                if (setterName == null)
                        return false;
                if (ConfigLoader.IsRemoveIndexerProperty && hasParameters
                        && !isIndexer)
                        return false;
                if (name.ToLower().Equals(setterName.ToLower()))
                        return true;
                return false;
        }


        public SymbolEntry Setter
        {
                get
                {
                        return setter;
                }
                set
                {
                        setter = value;
                }
        }

        public bool HasParameters
        {
                get
                {
                        return hasParameters;
                }
        }

        /// <summary>
        /// Falls back to TypeRefs.ObjectType only when there is no declaration. Both constructors
        /// set one, so normally the declaration's type is returned.
        /// </summary>
        public TypeRef ValueType
        {
                get
                {
                        if (declaration != null)
                                return declaration.dataType;
                        return TypeRefs.ObjectType;
                }
        }
}
