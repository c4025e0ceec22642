/*
 * Holds the order fields shared by every snapshot type; TaskModel.SetCommon reads Id, Price,
 * Volume, Symbol, StopLoss, TakeProfit, Comment and OpenTime from these when building a task.
 */
using System;
using CTrader.Api.v2.Protocol;
using CTrader.Api.v2.Protocol.Messages;

namespace CTrader.Lib.v2.Trading.Info
{
    public abstract class BaseOrderInfo
    {
        public long Id { get; set; }

        public string Direction { get; set; }

        public double Volume { get; set; }

        public double Price { get; set; }

        public double StopLoss { get; set; }

        public double TakeProfit { get; set; }

        public DateTimeOffset OpenTime { get; set; }

        public string Symbol { get; set; }

        public string Label { get; set; }

        public string Comment { get; set; }
    }
}
