// Stand-in for NI InstrumentStudio's framework: the configuration lexicon that exports and imports an instrument as JSON, only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>A part of the configuration that reads and writes itself under a key.</summary>
    public interface IConfigurationExchange
    {
        void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }

    public interface IConfigurationLexicon
    {
        string Channels { get; }
        string Alias { get; }
        string Source { get; }
        string Enabled { get; }
        string InstrumentCategory { get; }
        string GetFunction(JContainer container);
        void ExchangeConfiguration(JContainer container, string key, object item, bool export);
        void ExchangeConfiguration<TChannel>(JContainer container, string key, IList<TChannel> channels, bool export, IChannelQueueManager channelQueueManager) where TChannel : IChannel;
    }

    /// <summary>Writes attribute values and nested parts into a JSON object on export and reads them back on import.</summary>
    public abstract class BaseConfigurationLexicon : IConfigurationLexicon
    {
        public string Channels => "Channels";
        public string Alias => "Alias";
        public string Source => "Source";
        public string Enabled => "Enabled";
        public virtual string InstrumentCategory => string.Empty;

        public virtual string GetFunction(JContainer container) => string.Empty;

        /// <summary>Exchanges an attribute's value, or a nested <see cref="IConfigurationExchange"/> as an object under the key.</summary>
        public void ExchangeConfiguration(JContainer container, string key, object item, bool export)
        {
            var json = (JObject)container;
            if (item is IConfigurationExchange exchange)
            {
                if (export)
                {
                    var nested = new JObject();
                    exchange.ExchangeConfiguration(this, nested, true);
                    json[key] = nested;
                }
                else if (json[key] is JObject nested)
                {
                    exchange.ExchangeConfiguration(this, nested, false);
                }

                return;
            }

            var attribute = (IAttributeExchange)item;
            if (export)
            {
                var value = attribute.ExchangeValue;
                json[key] = value is Enum ? new JValue(value.ToString()) : value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }
            else if (json.TryGetValue(key, out var token))
            {
                attribute.ExchangeValue = token.Type == JTokenType.Null ? null : token.ToObject(attribute.ValueType);
            }
        }

        /// <summary>Exchanges the channels as an array, in order.</summary>
        public void ExchangeConfiguration<TChannel>(JContainer container, string key, IList<TChannel> channels, bool export, IChannelQueueManager channelQueueManager) where TChannel : IChannel
        {
            var json = (JObject)container;
            if (export)
            {
                var array = new JArray();
                foreach (var channel in channels)
                {
                    var channelJson = new JObject();
                    channel.ExchangeConfiguration(this, channelJson, true);
                    array.Add(channelJson);
                }

                json[key] = array;
            }
            else if (json[key] is JArray array)
            {
                for (var index = 0; index < Math.Min(array.Count, channels.Count); index++)
                    channels[index].ExchangeConfiguration(this, (JObject)array[index], false);
            }
        }
    }
}
