/*
 * Holds one WPF ResourceDictionary per language, each keyed by item objects, as static state
 * shared across the process. SetResource fills these dictionaries. Subscribe adds the current
 * language's dictionary to a collection at once. UpdateView switches the current language, swaps
 * the dictionary in every subscribed collection and then raises LocalizationChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Common.Dependency;
using Common.Primitives.Enums;
using MoreLinq.Extensions;
using static Common.Primitives.Enums.Language;

namespace Common.Localization
{
    public static class LocalizationResource
    {
        private static readonly Dictionary<Language, ResourceDictionary> _dictionaries;
        private static readonly List<Collection<ResourceDictionary>> _subscribers;
        public static event Action LocalizationChanged;
        /// <summary>
        /// Reads with None resolve to this language, so it must always name a key of _dictionaries.
        /// </summary>
        private static Language _currentLanguage = English;

        static LocalizationResource()
        {
            _dictionaries = new Dictionary<Language, ResourceDictionary>
            {
                { English, new ResourceDictionary() },
                { Japanese, new ResourceDictionary() }
            };
            _subscribers = new List<Collection<ResourceDictionary>>();
        }

        public static void UpdateView(Language language)
        {
            // None maps to English so the lookup always hits a real dictionary.
            _currentLanguage = language == None ? English : language;
            _subscribers.ForEach(s =>
            {
                // Removing first leaves each subscriber with only the new language's dictionary.
                ClearSubscriber(s);
                s.Add(_dictionaries[_currentLanguage]);
            });
            // Raised after all subscribers hold the new dictionary.
            LocalizationChanged?.Invoke();
        }
        public static void Subscribe(Collection<ResourceDictionary> subscriber)
        {
            _subscribers.Add(subscriber);
            subscriber.Add(_dictionaries[_currentLanguage]);
        }

        public static void Unsubscribe(Collection<ResourceDictionary> subscriber)
        {
            if (!_subscribers.Contains(subscriber))
                return;

            ClearSubscriber(subscriber);
            _subscribers.Remove(subscriber);
        }
        private static void ClearSubscriber(ICollection<ResourceDictionary> subscriber) =>
            _dictionaries.Where(d => subscriber.Contains(d.Value)).ForEach(d => subscriber.Remove(d.Value));

        public static void SetResource(ILocalizationItem key, string value, Language lang = None)
        {
            // Any language other than None, English or Japanese matches no case and is ignored.
            switch (lang)
            {
                // None writes the same value into every language dictionary.
                case None: _dictionaries.ForEach(d => SetResource(d.Value, key, value)); break;
                case English:
                case Japanese: SetResource(_dictionaries[lang], key, value); break;
            }
        }
        public static void SetResource(ResourceDictionary dictionary, ILocalizationItem key, string value)
        {
            if (!dictionary.Contains(key))
            {
                // Adding a new key from another thread is done synchronously on Host's dispatcher
                // thread. Overwriting an existing key runs on the calling thread.
                if (Host.Dispatcher != null &&
                    Host.Dispatcher.Thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
                    Host.Dispatcher.Invoke(() => dictionary.Add(key, value));
                else
                    dictionary.Add(key, value);
            }
            else
                dictionary[key] = value;
        }
        public static void RemoveResource(ILocalizationItem key) => 
            _dictionaries.ForEach(d => {
                if (d.Value.Contains(key))
                    d.Value.Remove(key);
            });
        public static string GetResource(ILocalizationItem key, Language lang = None)
        {
            // A key missing from the dictionary reads as null.
            return lang == None ? 
                (string)_dictionaries[_currentLanguage][key] : 
                (string)_dictionaries[lang][key];
        }
    }
}
