// Stand-in for the GoogleMeasurementProtocol analytics client, which no package registry serves.
// It composes the hit as the Measurement Protocol's query string but writes it to the console
// instead of sending it to the analytics service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GoogleMeasurementProtocol.Parameters;
using GoogleMeasurementProtocol.Parameters.User;
using GoogleMeasurementProtocol.Requests;

namespace GoogleMeasurementProtocol
{
    public class GoogleAnalyticsRequestFactory
    {
        private readonly string trackingId;

        public GoogleAnalyticsRequestFactory(string trackingId)
        {
            this.trackingId = trackingId;
        }

        public IGoogleAnalyticsRequest CreateRequest(string hitType, IEnumerable<Parameter> parameters)
        {
            return new GoogleAnalyticsRequest(trackingId, hitType, parameters);
        }
    }
}

namespace GoogleMeasurementProtocol.Requests
{
    public interface IGoogleAnalyticsRequest
    {
        List<Parameter> Parameters { get; }
        void Get(ClientId clientId);
        Task PostAsync(ClientId clientId);
    }

    internal class GoogleAnalyticsRequest : IGoogleAnalyticsRequest
    {
        private readonly string trackingId;
        private readonly string hitType;

        public List<Parameter> Parameters { get; }

        public GoogleAnalyticsRequest(string trackingId, string hitType, IEnumerable<Parameter> parameters)
        {
            this.trackingId = trackingId;
            this.hitType = hitType;
            Parameters = new List<Parameter>(parameters ?? Enumerable.Empty<Parameter>());
        }

        public void Get(ClientId clientId)
        {
            Console.WriteLine("GET " + Compose(clientId));
        }

        /// <summary>
        /// The returned task is already complete, so awaiting it never waits on a network send or
        /// fails because of one.
        /// </summary>
        public Task PostAsync(ClientId clientId)
        {
            Console.WriteLine("POST " + Compose(clientId));
            return Task.FromResult(0);
        }

        private string Compose(ClientId clientId)
        {
            var all = new Parameter[] { new Parameter("v", "1"), new Parameter("tid", trackingId), new Parameter("t", hitType), clientId }.Concat(Parameters);
            return string.Join("&", all.Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value)));
        }
    }
}

namespace GoogleMeasurementProtocol.Parameters
{
    public class Parameter
    {
        public string Name { get; }
        public string Value { get; }

        public Parameter(string name, string value)
        {
            Name = name;
            Value = value ?? "";
        }
    }
}

namespace GoogleMeasurementProtocol.Parameters.User
{
    public class ClientId : Parameter
    {
        public ClientId(Guid id) : base("cid", id.ToString()) { }
    }
}

namespace GoogleMeasurementProtocol.Parameters.ContentInformation
{
    public class DocumentHostName : Parameter
    {
        public DocumentHostName(string host) : base("dh", host) { }
    }

    public class DocumentPath : Parameter
    {
        public DocumentPath(string path) : base("dp", path) { }
    }

    public class DocumentTitle : Parameter
    {
        public DocumentTitle(string title) : base("dt", title) { }
    }
}
