/*
 * Pairs a translation language, zh by default, with a display text. The two are set separately,
 * and neither one updates the other.
 */
using GalaSoft.MvvmLight;
using PictureViewer.Converter.Enums;
using System;

namespace PictureViewer.Converter.Models
{
    public class TranslateLanguageModel : ViewModelBase
    {
        private TranslateLanguage _language = TranslateLanguage.zh;
        private string _languageDesc;

        public TranslateLanguage Language
        {
            get => _language;
            set { _language = value; RaisePropertyChanged(); }
        }

        public string LanguageDesc
        {
            get => _languageDesc;
            set { _languageDesc = value; RaisePropertyChanged(); }
        }
    }
}
