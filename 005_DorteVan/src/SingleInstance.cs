using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Window messages named by NativeMethods.MessageHandler.
    /// </summary>
    public enum WM
    {
        NULL = 0x0000,
        COPYDATA = 0x004A
    }

    /// <summary>
    /// Keeps one instance of the application per user. The first instance takes a named mutex and
    /// listens on an IPC channel; a later instance finds the mutex taken, sends its command line to
    /// the first one through that channel and returns false, so that it ends without showing any UI.
    /// The first instance receives the arguments in ISingleInstanceApp.SignalExternalCommandLineArgs,
    /// on its UI thread. The list starts with the path of the program, as the command line does.
    /// </summary>
    public static class SingleInstance<TApplication>
                where TApplication : Application, ISingleInstanceApp
    {
        private const string Delimiter = ":";
        private const string ChannelNameSuffix = "SingleInstanceIPCChannel";
        private const string RemoteServiceName = "SingleInstanceApplicationService";
        private const string IpcProtocol = "ipc://";

        private static Mutex singleInstanceMutex;
        private static IpcServerChannel channel;
        private static IList<string> commandLineArgs;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            commandLineArgs = GetCommandLineArgs();

            // One instance per user and program.
            string applicationIdentifier = uniqueName + Environment.UserName;
            string channelName = String.Concat(applicationIdentifier, Delimiter, ChannelNameSuffix);

            bool firstInstance;
            singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
            {
                CreateRemoteService(channelName);
            }
            else
            {
                SignalFirstInstance(channelName, commandLineArgs);
            }

            return firstInstance;
        }

        public static void Cleanup()
        {
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }

            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }

        private static IList<string> GetCommandLineArgs()
        {
            string[] args;
            try
            {
                args = NativeMethods.CommandLineToArgvW(Environment.CommandLine);
            }
            catch (Exception)
            {
                // Where shell32 is not there, the runtime's own split is used.
                args = Environment.GetCommandLineArgs();
            }
            return new List<string>(args);
        }

        private static void CreateRemoteService(string channelName)
        {
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            IDictionary props = new Dictionary<string, string>();

            props["name"] = channelName;
            props["portName"] = channelName;
            props["exclusiveAddressUse"] = "false";

            channel = new IpcServerChannel(props, serverProvider);
            ChannelServices.RegisterChannel(channel, true);

            IPCRemoteService remoteService = new IPCRemoteService();
            RemotingServices.Marshal(remoteService, RemoteServiceName);
        }

        private static void SignalFirstInstance(string channelName, IList<string> args)
        {
            IpcClientChannel secondInstanceChannel = new IpcClientChannel();
            ChannelServices.RegisterChannel(secondInstanceChannel, true);

            string remotingServiceUrl = IpcProtocol + channelName + "/" + RemoteServiceName;

            IPCRemoteService firstInstanceRemoteServiceReference = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService), remotingServiceUrl);

            if (firstInstanceRemoteServiceReference != null)
            {
                firstInstanceRemoteServiceReference.InvokeFirstInstance(args);
            }
        }

        private static object ActivateFirstInstanceCallback(object arg)
        {
            IList<string> args = arg as IList<string>;
            ActivateFirstInstance(args);
            return null;
        }

        private static void ActivateFirstInstance(IList<string> args)
        {
            if (Application.Current == null)
            {
                return;
            }

            ((TApplication)Application.Current).SignalExternalCommandLineArgs(args);
        }

        /// <summary>
        /// The object the first instance offers on its channel.
        /// </summary>
        private class IPCRemoteService : MarshalByRefObject
        {
            public void InvokeFirstInstance(IList<string> args)
            {
                if (Application.Current != null)
                {
                    // The call comes in on a remoting thread; the application is reached on its own.
                    Application.Current.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal, new DispatcherOperationCallback(SingleInstance<TApplication>.ActivateFirstInstanceCallback), args);
                }
            }

            /// <summary>
            /// The service lives as long as the first instance.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
