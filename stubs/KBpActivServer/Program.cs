// Stand-in for the application server, which can't be had here: hosts the IKBpActivWCF contract
// with Mono's WCF, so that KBpActiv reaches a real server.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using KBpActivBD.ServiceReference;

namespace KBpActivServer
{
    public static class Program
    {
        /// <summary>
        /// Start: KBpActivServer.exe PORT PASSWORD. Runs until it is killed.
        /// </summary>
        public static void Main(string[] args)
        {
            KBpActivService.Open(args[1]);
            string address = "net.tcp://localhost:" + args[0] + "/KBpActivWCF";
            var host = new ServiceHost(typeof(KBpActivService));
            var endpoint = host.AddServiceEndpoint(typeof(IKBpActivWCF), new NetTcpBinding(SecurityMode.None), address);
            foreach (var operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new ObjectArraySerializerBehavior(operation));
            }
            host.Description.Behaviors.Add(new FaultBehavior());
            host.Open();
            Console.WriteLine("KBpActivServer listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// Mono ignores [ServiceKnownType(typeof(object[]))] on synchronous operations, so the
    /// serializer of each operation is given object[] as a known type here.
    /// </summary>
    public class ObjectArraySerializerBehavior : DataContractSerializerOperationBehavior
    {
        public ObjectArraySerializerBehavior(OperationDescription operation) : base(operation)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, WithObjectArray(knownTypes));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, WithObjectArray(knownTypes));
        }

        private static List<Type> WithObjectArray(IList<Type> knownTypes)
        {
            var types = new List<Type>(knownTypes ?? new Type[0]);
            types.Add(typeof(object[]));
            return types;
        }
    }

    /// <summary>
    /// A fault from Mono's dispatcher carries no RelatesTo header, and the client then waits until
    /// it times out. This builds the fault itself, with a fault code and RelatesTo set to the
    /// incoming message's MessageId. The message of any exception becomes the fault's reason.
    /// </summary>
    public class FaultBehavior : IServiceBehavior, IErrorHandler
    {
        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters)
        {
        }

        public void Validate(ServiceDescription description, ServiceHostBase host)
        {
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var code = FaultCode.CreateSenderFaultCode("Error", "http://kactus");
            fault = Message.CreateMessage(version, MessageFault.CreateFault(code, new FaultReason(error.Message)), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public bool HandleError(Exception error)
        {
            return true;
        }
    }
}
