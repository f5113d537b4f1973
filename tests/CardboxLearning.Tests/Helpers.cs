using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Castle.Core.Logging;
using DataExchange;

namespace CardboxLearning.Tests
{
    /// <summary>
    /// Under Mono no class that implements IApplication loads, since its members name WPF types.
    /// The sources and sinks are therefore made without their constructors, which only check and
    /// keep the application; with none they use their string keys as names.
    /// </summary>
    internal static class CardDataFactory
    {
        public static T Create<T>(params object[] fieldsAndValues) where T : CardData
        {
            var cardData = (T)FormatterServices.GetUninitializedObject(typeof(T));
            cardData.Logger = NullLogger.Instance;
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
            {
                Field(typeof(T), (string)fieldsAndValues[i]).SetValue(cardData, fieldsAndValues[i + 1]);
            }
            return cardData;
        }

        private static FieldInfo Field(Type type, string name)
        {
            return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) ?? Field(type.BaseType, name);
        }
    }

    /// <summary>
    /// A folder of its own for the files a test writes, deleted afterwards.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cbl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public void Dispose() => Directory.Delete(Path, true);
    }
}
