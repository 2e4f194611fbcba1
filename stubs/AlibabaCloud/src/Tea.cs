// Stand-in for the AlibabaCloud SDK's Tea core (Tea.TeaException) and TeaUtil (RuntimeOptions, Common).
using System;
using System.Collections.Generic;

namespace Tea
{
    public class TeaException : Exception
    {
        public string Code { get; }

        public TeaException(IDictionary<string, object> dict)
            : base(dict.TryGetValue("message", out var message) ? message?.ToString() : null)
        {
            Code = dict.TryGetValue("code", out var code) ? code?.ToString() : null;
        }
    }
}

namespace AlibabaCloud.TeaUtil
{
    public static class Common
    {
        public static string AssertAsString(object value)
        {
            if (value is string s)
            {
                return s;
            }
            throw new ArgumentException($"{value} is not a string");
        }
    }
}

namespace AlibabaCloud.TeaUtil.Models
{
    public class RuntimeOptions
    {
    }
}
