// Stand-in for the AlibabaCloud SDK's Tea core (Tea.TeaException) and TeaUtil (RuntimeOptions).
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

namespace AlibabaCloud.TeaUtil.Models
{
    public class RuntimeOptions
    {
    }
}
