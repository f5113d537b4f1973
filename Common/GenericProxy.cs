using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using System.Reflection;
using System.Linq.Expressions;
using Microsoft.CSharp.RuntimeBinder;

namespace Common
{
    /// <summary>
    /// Provides a way to wrap an object in a proxy. This proxy enables to add new properties and methods to object.
    /// Any call coming in is forwarded to the object.
    /// </summary>
    public class GenericProxy : DynamicObject
    {
        protected Type type;
        protected Lazy<object> embeddedObject;
        protected dynamic expandoObject;

        public GenericProxy(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            this.type = type;
            // Create is virtual and runs from the constructor before expandoObject is assigned, so
            // an override cannot use it yet.
            Create();
            expandoObject = new ExpandoObject();                        
        }

        public virtual void Create()
        {
            // The wrapped instance is built on first member access, so a type without a public
            // parameterless constructor fails only then.
            embeddedObject = new Lazy<object>(() => { return Activator.CreateInstance(type); });
        }

        /// <summary>
        /// Readable properties of the wrapped type take precedence; other names are looked up in
        /// the expando, and a name found in neither makes the dynamic access fail.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            PropertyInfo prop = type.GetProperty(binder.Name); 
            
            if (prop == null || !prop.CanRead)
            {
                IDictionary<string, object> dict = expandoObject;
                if (dict.ContainsKey(binder.Name))
                {
                    result = dict[binder.Name];
                    return true;
                }
            }
            else
            {                
                result = prop.GetValue(embeddedObject.Value);
                return true;
            }
            result = null;
            return false;
        }
        /// <summary>
        /// Only names already present in the expando are stored there; this method never adds new
        /// names to it, and a name found in neither makes the dynamic access fail.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            PropertyInfo prop = type.GetProperty(binder.Name);
            if (prop == null || !prop.CanWrite)
            {
                IDictionary<string, object> dict = expandoObject;
                if (dict.ContainsKey(binder.Name))
                {
                    dict[binder.Name] = value;
                    return true;
                }
                return false;
            }
            prop.SetValue(embeddedObject.Value, value);
            return true;            
        }
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            // Overloads are chosen from the runtime types of the arguments, so a null argument
            // throws. For void methods result stays null.
            var method = type.GetMethod(binder.Name, args.Select(a => a.GetType()).ToArray());
            result = null;
            if (method == null)
                return false;
            if (method.ReturnType == typeof(void))
                method.Invoke(embeddedObject.Value, args);
            else
                result = method.Invoke(embeddedObject.Value, args);

            return true;
        }
    }
}
