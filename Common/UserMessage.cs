/*
 * An MVVM Light message that carries text to show the user. Its LoggerLevel category sets the
 * caption and the MessageBox icon, and an optional exception is folded into the final text.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using Castle.Core.Logging;

namespace Common
{
    public class UserMessage : MessageBase
    {
        private string caption;
        public UserMessage(object sender)
            : base(sender)
        {
            // Info is the default category, which gives the caption "Info" and the information
            // icon.
            Category = LoggerLevel.Info;
        }
        public UserMessage(object sender, string content)
            : base(sender)
        {
            Content = content;
            Category = LoggerLevel.Info;
        }
        public string Content { get; set; }
        public LoggerLevel Category { get; set; }
        public Exception Exception { get; set; }
        public string Caption
        {
            // A null or empty caption falls back to the category name, for example "Warn".
            get { return string.IsNullOrEmpty(caption) ? Enum.GetName(typeof(LoggerLevel), Category) : caption; }
            set { caption = value; }
        }
        public MessageBoxImage Icon
        {
            get
            {
                if (Category == LoggerLevel.Warn) return MessageBoxImage.Warning;
                // Debug and Info both map to the information icon.
                if (Category == LoggerLevel.Error || Category == LoggerLevel.Fatal) return MessageBoxImage.Error;
                return MessageBoxImage.Information;            
            }
        }
        public string Message
        {
            get
            {
                string message = Content;
                if (Exception != null)
                {
                    // The outer exception gets its own heading and each inner one gets "Inner
                    // Exception:", with their messages added in turn. Only the outer exception's
                    // stack trace is appended.
                    for (Exception ex = Exception; ex != null; ex = ex.InnerException)
                    {
                        if (ex != Exception) message += "\r\n\r\nInner Exception:\r\n"; else message += "\r\n\r\nThe following exception occurred:\r\n";
                        message += ex.Message;                        
                    }
                    message += "\r\n\r\nStack Trace: \r\n" + Exception.StackTrace;
                }
                return message;            
            }
        }
    }
}
