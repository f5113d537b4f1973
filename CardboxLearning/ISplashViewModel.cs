/*
 * Declares a disposable splash screen that receives provider names one at a time.
 */
using System;
using System.Windows;
using Common;
using GalaSoft.MvvmLight;
using Database;

namespace CardboxLearning
{
    public interface ISplashViewModel : IDisposable
    {
        void AddProvider(string provider);
    }
}
