/*
 * Runs a console host that creates a BluetoothService on a fixed port, starts its watcher and
 * stays alive until console input arrives, disposing the service when the process exits. A byte
 * flag enum for buttons sits alongside.
 */
using BluetoothService;
using System;

namespace BluetoothLinstener
{
    class Program
    {
        static BluetoothService.BluetoothService controller;

        static void Main(string[] args)
        {
            try
            {
                var port = 65231;

                controller = new BluetoothService.BluetoothService(port);
                // Subscribing before StartWatcher means disposal also runs at process exit if
                // StartWatcher throws.
                AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
                controller.StartWatcher();
                // Blocks until console input arrives; an exception above is written to the error
                // output and ends the process with exit code 1.
                Console.Read();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Environment.ExitCode = 1;
            }
        }

        static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            // The field stays null when the constructor throws, so disposal is skipped then.
            if (controller != null)
            {
                controller.Dispose();
            }
        }
    }
    internal enum ButtonFlag : byte
    {
        None = 0x00,
        Up = 0x01,
        /// <summary>
        /// Menu, Back and Ok reuse the bits of Up, Right and Down, so each pair reads identically
        /// in a value.
        /// </summary>
        Menu = 0x01,
        Right = 0x02,
        Back = 0x02,
        Down = 0x04,
        Ok = 0x04,
        Left = 0x08,
        /// <summary>
        /// A through Y each take one high bit, so all eight bits are used.
        /// </summary>
        A = 0x10,
        B = 0x20,
        X = 0x40,
        Y = 0x80
    }
}
