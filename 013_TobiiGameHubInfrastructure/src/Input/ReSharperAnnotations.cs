using System;

namespace Tobii.GameHub.Infrastructure.Input
{
    /// <summary>
    /// Indicates that the value of the marked element could be <c>null</c> sometimes,
    /// so the check for <c>null</c> is necessary before its usage.
    /// </summary>
    /// <example><code>
    /// [CanBeNull] public object Test() { return null; }
    /// public void UseTest() {
    ///   var p = Test();
    ///   var s = p.ToString(); // Warning: Possible 'System.NullReferenceException'
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface |
        AttributeTargets.GenericParameter)]
    internal sealed class CanBeNullAttribute : Attribute {}

    /// <summary>
    /// Indicates that the value of the marked element could never be <c>null</c>.
    /// </summary>
    /// <example><code>
    /// [NotNull] public object Foo() {
    ///   return null; // Warning: Possible 'null' assignment
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface |
        AttributeTargets.GenericParameter)]
    internal sealed class NotNullAttribute : Attribute {}

    /// <summary>
    /// Indicates that a collection or enumerable value does not contain null elements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.Field | AttributeTargets.Delegate)]
    internal sealed class ItemNotNullAttribute : Attribute {}

    /// <summary>
    /// Indicates that a collection or enumerable value can contain null elements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.Field | AttributeTargets.Delegate)]
    internal sealed class ItemCanBeNullAttribute : Attribute {}

    /// <summary>
    /// Indicates that members of the marked type or assembly are implicitly treated as not <c>null</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct |
        AttributeTargets.Interface)]
    internal sealed class ImplicitNotNullAttribute : Attribute {}

    /// <summary>
    /// Can be applied to attributes, type parameters, and parameters of a type assignable to <see cref="string"/> 
    /// to denote a format of the annotated entity for string reformatting
    /// </summary>
    /// <example>Example: 
    /// <code>
    /// [StringFormatMethod("message")]
    /// public void ShowError(string message, params object[] args) 
    /// { 
    ///   // do something
    /// }
    /// 
    /// public void Foo()
    /// {
    ///   ShowError("Failed: {0}"); // Warning: Non-existing argument in format string
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method |
        AttributeTargets.Property | AttributeTargets.Delegate)]
    internal sealed class StringFormatMethodAttribute : Attribute
    {
        /// <param name="formatParameterName">
        /// Specifies which parameter of an annotated method should be treated as format-string
        /// </param>
        public StringFormatMethodAttribute([NotNull] string formatParameterName)
        {
            // Stores the parameter name that marks the format string.
            FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// Name of the parameter of the annotated method that holds the format string.
        /// </summary>
        [NotNull] public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// Allows to specify a named value provider for the marked element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    internal sealed class ValueProviderAttribute : Attribute
    {
        /// <summary>
        /// Name of the value provider for the marked element.
        /// </summary>
        [NotNull] public string Name { get; private set; }
        public ValueProviderAttribute([NotNull] string name) { Name = name; }
    }

    /// <summary>
    /// Indicates that the function argument should be string literal and match one
    /// of the parameters of the caller function.
    /// </summary>
    /// <example>Example:
    /// <code>
    /// public void ShowError(string message) {
    ///   if (message == null)
    ///     throw new ArgumentNullException("message");
    /// }
    /// 
    /// public void Foo() {
    ///   ShowError(null); // Warning: 'null' is not a valid name of parameter 'message'
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class InvokerParameterNameAttribute : Attribute {}

    /// <summary>
    /// Indicates that the method is used to notify that some property value changed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute() { }
        /// <summary>
        /// Takes the name of the parameter that holds the changed property's name.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute([NotNull] string parameterName) { ParameterName = parameterName; }

        /// <summary>
        /// Null when the parameterless constructor is used.
        /// </summary>
        [CanBeNull] public string ParameterName { get; private set; }
    }

    /// <summary>
    /// Describes dependency between method input and output.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    internal sealed class ContractAnnotationAttribute : Attribute
    {
        /// <summary>
        /// Shorthand for the two-argument form with forceFullStates set to false.
        /// </summary>
        public ContractAnnotationAttribute([NotNull] string contract)
            : this(contract, false) {}

        /// <summary>
        /// The contract text states how the method's inputs relate to its output, as the class
        /// summary describes.
        /// </summary>
        public ContractAnnotationAttribute([NotNull] string contract, bool forceFullStates)
        {
            Contract = contract;
            ForceFullStates = forceFullStates;
        }

        /// <summary>
        /// Contract text as given to the constructor.
        /// </summary>
        [NotNull] public string Contract { get; private set; }
        /// <summary>
        /// False when the one-argument constructor is used.
        /// </summary>
        public bool ForceFullStates { get; private set; }
    }
}
