// Stand-in for the maker's server API (Torlavex.Server.ServerApiHelper, Torlavex.Server.Models): no
// server is called; the order query answers that no order was found.
using System.Threading.Tasks;
using Torlavex.Server.Models;

namespace Torlavex.Server
{
    public class ServerAppConfig
    {
        public string BaseUrl { get; set; }
    }

    public class ServerResult<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }

    public static class ServerApiHelper
    {
        /// <summary>The billing server stand-in: the call succeeds and finds no order.</summary>
        public static Task<ServerResult<OrderStateInfo>> QueryOrderStateAsync(QueryOrderStateParams parameters, ServerAppConfig config)
        {
            return Task.FromResult(new ServerResult<OrderStateInfo> { Success = true, Message = "no order found", Data = null });
        }
    }
}

namespace Torlavex.Server.Models
{
    public enum OrderDataSource
    {
        Default,
        AIImage,
    }

    public class QueryOrderStateParams
    {
        public OrderDataSource DataSource { get; set; }
        public string TradeNo { get; set; }
    }

    public class OrderStateInfo
    {
        public string TradeNo { get; set; }
        public bool IsPaid { get; set; }
    }
}
