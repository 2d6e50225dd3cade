using System;
using System.Windows.Markup;

namespace VALRADOR.Windows.Markup
{

	/// <summary>A simple markup extension that allows you to create new types by either passing in the type name, or by passing a Type to the Type property.</summary>
	public class CreateTypeExtension : MarkupExtension {

		/// <summary>Gets or sets the type of the return type.</summary>
		/// <value>The type of the return.</value>
		public System.Type Type { get; set; }

		/// <summary>Gets or sets the full name of the return type, if you do not otherwise pass in a reference to a Type instance, this will get invoked to return the Type.</summary>
		/// <value>The full name of the return.</value>
		public string TypeName { get; set; }

		/// <summary>When implemented in a derived class, returns an object that is set as the value of the target property for this markup extension.</summary>
		/// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
		/// <returns>The object value to set on the property where the extension is applied.</returns>
		public override object ProvideValue(IServiceProvider serviceProvider) {
			// Type takes precedence. TypeName is consulted only when Type is null, and a null
			// TypeName as well throws.
			if (this.Type == null) {
				if (this.TypeName == null)
					throw new InvalidOperationException();
				// Type.GetType finds short names only in the calling assembly and mscorlib. Other
				// types need an assembly-qualified name. The resolved type is stored in Type, so
				// later calls reuse it and ignore TypeName.
				this.Type = System.Type.GetType(this.TypeName);
				if (this.Type == null)
					throw new InvalidOperationException("Bad type name");
			}
			// A new instance of the type is returned, made by its public parameterless constructor.
			return Activator.CreateInstance(this.Type);
		}
	}
}
