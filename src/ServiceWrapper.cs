using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the session channel to the application server: valueA is the server's host and valueB
    /// its port. The contract requires a session, which net.tcp gives; the transport carries no
    /// security of its own.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Mono's WCF drops the ServiceKnownType list of a synchronous operation before it builds that
    /// operation's serializers, so an object[] sent or answered as object fails to serialize. This
    /// behaviour hands the contract's own known types back to each serializer.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly Collection<Type> contractKnownTypes;

        public static void Apply(ContractDescription contract)
        {
            foreach (var operation in contract.Operations)
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
        }

        private KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            contractKnownTypes = operation.KnownTypes;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, contractKnownTypes);
        }
    }
}
