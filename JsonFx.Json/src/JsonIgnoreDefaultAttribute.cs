/*
 * ShouldIgnore reads a marked field or property off its owning object through reflection and
 * compares it with that type's default to decide whether to skip it.
 */
using System;
using System.Reflection;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple=false)]
	public sealed class JsonIgnoreDefaultAttribute : Attribute
	{
		public JsonIgnoreDefaultAttribute() {}

		/// <summary>
		/// The value argument is the object that owns the member, not the member's own value.
		/// </summary>
		public static bool ShouldIgnore(MemberInfo member, object value)
		{
			if (member == null)
			{
				return false;
			}

			if (!member.IsDefined(typeof(JsonIgnoreDefaultAttribute), true))
			{
				return false;
			}

			if (member.MemberType == MemberTypes.Field)
			{
				FieldInfo field = (FieldInfo)member;
				Type type = field.FieldType;
				object memberValue = field.GetValue(value);

				if (type.IsValueType)
				{
					// A boxed int field holding 0 equals the new default int 0, so it returns
					// true.
					return Object.Equals(Activator.CreateInstance(type), memberValue);
				}

				return (memberValue == null);
			}
			else if (member.MemberType == MemberTypes.Property)
			{
				PropertyInfo property = (PropertyInfo)member;
				Type type = property.PropertyType;
				object memberValue = property.GetValue(value, null);

				if (type.IsValueType)
				{
					return Object.Equals(Activator.CreateInstance(type), memberValue);
				}

				return (memberValue == null);
			}

			// Members that are neither fields nor properties are never ignored.
			return false;
		}
	}//end class JsonIgnoreDefaultAttribute
}//end namespace
