/*
 * Resolves a static resource whose key comes from a binding instead of a fixed string. When the
 * markup is evaluated, the binding is run once against the target element's current DataContext,
 * and the result becomes ResourceKey. The base StaticResourceExtension then does the lookup. The
 * binding is evaluated through a private attached property on a throwaway DependencyObject; the
 * static constructor registers that property once.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Common
{
    public class BindableStaticResource : StaticResourceExtension
    {
        #region Static Fields

        private static readonly DependencyProperty DummyProperty;

        #endregion Static Fields

        #region Constructors (2)

        public BindableStaticResource()
        { }

        public BindableStaticResource(Binding binding)
        {
            this.Binding = binding;
        }

        #endregion Constructors

        #region Properties (1)

        public Binding Binding { get; set; }

        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// 静的なコンストラクタ
        /// </summary>
        static BindableStaticResource()
        {
            // The owner type is DependencyObject, so the property can be set on a bare
            // DependencyObject; it serves only as a slot from which a binding's value is read
            // back.
            DummyProperty = DependencyProperty.RegisterAttached("Dummy", typeof(object), typeof(DependencyObject), new UIPropertyMetadata(null));
        }

        #endregion Constructors

        #region Methods (1)

        /// <summary>
        /// 拡張の基底となる値を提供します。
        /// 静的リソースが操作対象とする DependencyObject にバインドされていないとフォーカスが当たらない。
        /// バインドするためにダミーのオブジェクトをバインドし、そのオブジェクトから静的リソースのキーを取得するとバインドされたものが操作対象になる。
        /// </summary>
        /// <param name="serviceProvider">System.Windows.Markup.IProvideValueTarget を提供する書式設定サービスプロバイダです。</param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The target object must be a FrameworkElement, since its DataContext is the binding
            // source; any other target makes this cast throw InvalidCastException.
            FrameworkElement targetObject = (FrameworkElement)((System.Windows.Markup.IProvideValueTarget)serviceProvider.GetService(typeof(System.Windows.Markup.IProvideValueTarget))).TargetObject;

            // Uses the DataContext present at this moment. A DataContext assigned later is not
            // seen. A Binding is sealed once used, so each evaluation binds a copy.
            Binding binding = new Binding { Path = this.Binding.Path, Converter = this.Binding.Converter, ConverterParameter = this.Binding.ConverterParameter };
            binding.Source = targetObject.DataContext;

            DependencyObject obj = new DependencyObject();
            // Setting the binding on the dummy object evaluates it at once against the DataContext
            // source, so the next GetValue already returns the bound result.
            BindingOperations.SetBinding(obj, DummyProperty, binding);

            // Whatever the path yields becomes the key, so a path resolving to a string makes that
            // string the key; a null result leaves ResourceKey null for the base lookup.
            this.ResourceKey = obj.GetValue(DummyProperty);

            // The base lookup runs only after ResourceKey is set, so the order of these steps
            // matters.
            return base.ProvideValue(serviceProvider);
        }

        #endregion Methods
    }
}
