/*
 * Gives subclasses a reflection-based Clone that copies every public field into a new instance of
 * the runtime type. ICloneable values are cloned, and lists and dictionaries get their own
 * containers with their ICloneable elements cloned.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace GardeZo
{
	public abstract class BaseObject : ICloneable
	{
		#region ICloneable Members
		public object Clone()
		{
			// Activator needs a public parameterless constructor on the subclass. Fields of o and
			// this are matched by position i, which works because both arrays come from GetFields
			// on the same type.
			object o		= Activator.CreateInstance(this.GetType());
			FieldInfo[] fi	= o.GetType().GetFields();
			int i			= 0;

			foreach (FieldInfo x in this.GetType().GetFields())
			{
				//Copy the structure 
				if (x.FieldType.GetInterface("ICloneable", true) != null)
				{ 
					ICloneable cloneValue = (ICloneable)x.GetValue(this); 

					fi[i].SetValue(o, cloneValue?.Clone()); 
				}
				else
				{ fi[i].SetValue(o, x.GetValue(this)); }

				//Copy the collection
				if (x.FieldType.GetInterface("IEnumerable", true) != null && x.GetValue(this) != null)
				{
					IEnumerable e		= (IEnumerable)x.GetValue(this);
					Type collectionType = fi[i].FieldType.GetInterface("IList", true);
					Type dictionaryType = fi[i].FieldType.GetInterface("IDictionary", true);
					int j				= 0;

					// If the first step copied the same list reference, as with a List<T> field,
					// which is not ICloneable, a new list of the same type is built and filled. An
					// ArrayList is ICloneable and already has its own copy. ICloneable items are
					// then replaced in place by their clones, by index.
					if (collectionType != null)
					{
						IList list = (IList)fi[i].GetValue(o);
						if (list == e)
						{
							fi[i].SetValue(o, list = (IList)Activator.CreateInstance(list.GetType()));
							foreach (object item in e)
								list.Add(item);
						}
						foreach (object item in e)
						{
							if (item?.GetType().GetInterface("ICloneable", true) != null)
							{
								ICloneable cloneItem = (ICloneable)item; 
								list[j] = cloneItem.Clone(); 
							}

							j++;
						}
					}
					else if (dictionaryType != null)
					{
						// Dictionaries follow the same rule: a shared reference is replaced by a
						// new dictionary of the same type, then ICloneable values are cloned under
						// their keys. Strings are IEnumerable but neither IList nor IDictionary,
						// so they are only copied.
						IDictionary dic = (IDictionary)fi[i].GetValue(o);
						j				= 0;
						if (dic == e)
						{
							fi[i].SetValue(o, dic = (IDictionary)Activator.CreateInstance(dic.GetType()));
							foreach (DictionaryEntry item in (IDictionary)e)
								dic.Add(item.Key, item.Value);
						}

						foreach (DictionaryEntry item in (IDictionary)e)
						{
							if (item.Value?.GetType().GetInterface("ICloneable", true) != null)
							{
								ICloneable cloneItem = (ICloneable)item.Value; 
								dic[item.Key] = cloneItem.Clone(); 
							}

							j++;
						}
					}
				}

				i++;
			}

			return o;
		}
		#endregion
	}
}
