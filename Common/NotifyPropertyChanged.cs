/*
 * Base class for change notification: each instance gets a logger for its runtime type, and
 * OnPropertyChanged logs the subscriber count before raising PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Castle.Core.Logging;

namespace Common
{
   public class NotifyPropertyChanged : INotifyPropertyChanged
   {
      protected ILogger Logger { get; set; }

      protected NotifyPropertyChanged()
      {
         // GetType() returns the derived type, so log entries carry the subclass.
         Logger = LoggerFactory.Create( GetType() );
      }

      #region INotifyPropertyChanged

      public event PropertyChangedEventHandler PropertyChanged;

      #endregion

      public void OnPropertyChanged( string propertyName )
      {
         // Log information regarding data binding.
         Logger.Debug( () => string.Format( "{0} event handler(s) assigned during property changed: {1}.", PropertyChanged?.GetInvocationList().Count() ?? 0, propertyName ) );
         // With no subscribers nothing is raised.
         PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
      }
   }
}
