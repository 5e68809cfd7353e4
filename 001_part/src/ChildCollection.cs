/*
 * Collects the child objects read for one collection-valued property of a parent control and turns
 * them into C# designer code. The constructor works out the element type name from the parent
 * component's property through reflection. AddChild then names each child, gives it that type and
 * makes it the target of EmitCall, so property values read after AddChild land on the newest
 * child. ControlInfo.GenerateInitCode calls GenerateChildren for the children's initialisation
 * code and ToCodeLines for the element list of its AddRange or Add call.
 */
using System;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Text;

	public class ChildCollection : IEmitter
	{
		String listPropName;
		System.Collections.ArrayList items = null;
		ControlInfo  listCompWrapper = null;
		ControlInfo  currentObjectWarpper = null;
		public String	ChildType = null;
		bool IsMsgConstructor = false;

		public ChildCollection()
		{
		}

		public ChildCollection(string	name , ControlInfo listCompWapper)
		{
			items	= null;
			listCompWrapper = null;
			currentObjectWarpper = null;
			ChildType = null;
			IsMsgConstructor	= false;

			listPropName = name;
			listCompWrapper = listCompWapper;
			items = new ArrayList();
			ReflectedType typeResolver = listCompWapper.Component.dataType.resolved;
			PropertyInfo propInfo = typeResolver.FindProperty(name);
			ChildType = null;
			// When the parent type lacks this property, the name itself becomes the element type
			// and every child added later is marked Skipped, so it emits no code.
			if (propInfo != null)
			{
				Type colType = propInfo.PropertyType;
				PropertyInfo typedItem = null;
				// GetProperty throws AmbiguousMatchException when several Item indexers exist; the
				// retry searches declared members only.
				try
				{
					typedItem = colType.GetProperty("Item");
				}
				catch
				{
					typedItem = colType.GetProperty("Item", System.Reflection.BindingFlags.DeclaredOnly);
				}
				
				if(typedItem != null)
				{
					ChildType = typedItem.PropertyType.FullName;
				}
				else
				{
					MethodInfo addMethod = null;
					// Without an indexer the element type comes from AddRange's first parameter,
					// unwrapped from an array; if neither lookup yields a type, ChildType stays
					// null.
					try
					{
						addMethod = colType.GetMethod("AddRange");
						if(addMethod != null)
						{
							ParameterInfo[] p = addMethod.GetParameters();
							Type type = p[0].ParameterType;
							if (type.IsArray) 
							{
								type = type.GetElementType();
							}
							ChildType = type.FullName;
						}
					}catch
					{
						ChildType	= colType.FullName.Replace("Collection","");
					}
				}
			}
			else
			{
				ChildType = name;
				IsMsgConstructor = true;
			}
		}

		/// <summary>
		/// Static, so the numbering runs across all collections in the process, not per list.
		/// </summary>
		private static int itemNameGenerator = 0;
		public void AddChild(ControlInfo thisObject)
		{
			// Drops the last character of the property name: with listPropName "Panels" and the
			// counter at 3 the child is named "_Panel_3".
			string compName = "_" + listPropName.Substring(0,listPropName.Length - 1) + "_" + itemNameGenerator;
			itemNameGenerator++;
			thisObject.SetProperty("name",compName);
			thisObject.Name = compName;
			thisObject.ClassName = ChildType;
			items.Add(thisObject);
			currentObjectWarpper = thisObject;
			thisObject.Skipped = IsMsgConstructor;
		}

		public string ToCodeLines(string ln)
		{
			System.Text.StringBuilder  lsb = new System.Text.StringBuilder();
			for(int i = 0 ; i < items.Count ; i++)
			{
				ControlInfo eachObject = (ControlInfo)items[i];
				lsb.Append(ln).Append(eachObject.Name);
				if(i != items.Count - 1)
				{
					lsb.Append(",\r\n");
				}
				else
				{
					lsb.Append("\r\n");
				}
			}
			return lsb.ToString();
		}

		public void Bind(SymbolEntry objectInfo)
		{

		}

		/// <summary>
		/// Values go to the child added last, so AddChild must have been called first.
		/// </summary>
		public void EmitCall(string name , object value)
		{
			currentObjectWarpper.SetProperty(name,value);
		}

		public void Flush()
		{

		}

		public void EmitCallWithResult(string name , object value)
		{

		}

		public string	GenerateChildren()
		{
			System.Text.StringBuilder  lsb = new System.Text.StringBuilder();
			foreach(ControlInfo currObject in items)
			{
				lsb.Append(currObject.GenerateInitCode());
			}
			return lsb.ToString();
		}
	}
