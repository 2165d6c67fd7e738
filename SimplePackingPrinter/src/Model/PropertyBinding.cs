/*
 * Copies the value of one public instance property of a source object onto a property of a target
 * object, both found by reflection. Each Bind overload looks up both properties by exact name and
 * checks that the value can be carried over. It then builds the binding and, when the source
 * implements INotifyPropertyChanged, hooks it to the source's PropertyChanged event so that each
 * change of the bound source property calls Refresh. Bind does not copy the current value itself;
 * the target is first updated by an explicit Refresh or by the next matching change event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SimplePackingPrinter.Model
{
	public class PropertyBinding
	{
		/// <summary>
		/// Holds a reference to every binding created, keeping each binding and the objects it
		/// refers to reachable while it is in the list.
		/// </summary>
		private static List<PropertyBinding> mS_bindingPool = new List<PropertyBinding>();


		private object m_sourceObj;
		private object m_targetObj;
		private PropertyInfo m_sourceProp;
		private PropertyInfo m_targetProp;
		private TypeConverter m_typeConverter;

		private void SubscribeToNotify()
		{
			// The cast cannot fail, because both Bind overloads call this only after checking that
			// the source implements the interface.
			var changedSourceObj = ((INotifyPropertyChanged)m_sourceObj);
			changedSourceObj.PropertyChanged += new PropertyChangedEventHandler(PropertyBinding_PropertyChanged);
		}

		void PropertyBinding_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only an event naming the bound property triggers a copy; events for other
			// properties, or with a null or empty name, are ignored.
			if (e.PropertyName == m_sourceProp.Name)
				Refresh();
		}

		public void Refresh()
		{
			var val = m_sourceProp.GetValue(m_sourceObj, null);
			// Set only by the converter overload of Bind; the other overload requires equal
			// property types, so there the value is passed through unchanged.
			if (m_typeConverter != null)
				val = m_typeConverter.ConvertTo(val, m_targetProp.PropertyType);
			m_targetProp.SetValue(m_targetObj, val, null);
		}

		public static PropertyBinding Bind(object source, string sourceName, object target, string targetName)
		{
			var sourceProp = source.GetType().GetProperties(BindingFlags.Instance|BindingFlags.Public).FirstOrDefault(p => p.Name == sourceName);
			if (sourceProp == null)
				throw new MissingMemberException(string.Format("Can't find property {0} in source object (type {1})", sourceName, source.GetType()));

			var targetProp = target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == targetName);
			if (targetProp == null)
				throw new MissingMemberException(string.Format("Can't find property {0} in target object (type {1})", targetName, target.GetType()));

			if (sourceProp.PropertyType != targetProp.PropertyType)
				throw new ArgumentException(string.Format("source property ({0}) has different type with target property ({1})", sourceProp.PropertyType, targetProp.PropertyType));

			var bind = new PropertyBinding { m_sourceObj = source, m_targetObj = target, m_sourceProp = sourceProp, m_targetProp = targetProp };
			
			if (source is INotifyPropertyChanged)
				bind.SubscribeToNotify();

			mS_bindingPool.Add(bind);
			return bind;
		}

		public static PropertyBinding Bind(object source, string sourceName, object target, string targetName, TypeConverter typeConverter)
		{
			var sourceProp = source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == sourceName);
			if (sourceProp == null)
				throw new MissingMemberException(string.Format("Can't find property {0} in source object (type {1})", sourceName, source.GetType()));

			var targetProp = target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == targetName);
			if (targetProp == null)
				throw new MissingMemberException(string.Format("Can't find property {0} in target object (type {1})", targetName, target.GetType()));

			// Types need not match here; the converter must accept the source type and produce the
			// target type, which Refresh relies on when it calls ConvertTo.
			if (!typeConverter.CanConvertFrom(sourceProp.PropertyType) || !typeConverter.CanConvertTo(targetProp.PropertyType))
				throw new ArgumentException(string.Format("typeConverter can't convert source property ({0}) to type property ({1})", sourceProp.PropertyType, targetProp.PropertyType));

			var bind = new PropertyBinding { m_sourceObj = source, m_targetObj = target, m_sourceProp = sourceProp, m_targetProp = targetProp, m_typeConverter = typeConverter};
			if (source is INotifyPropertyChanged)
				bind.SubscribeToNotify();
			mS_bindingPool.Add(bind);
			return bind;
		}
	}
}
