/*
 * A SerialPort subclass that keeps its own reference to BaseStream, taken when Open succeeds.
 * Dispose can then close that stream even after IsOpen has turned false. Open hides
 * SerialPort.Open rather than overriding it, so calls made through a SerialPort reference skip
 * this bookkeeping.
 */
using System;
using System.IO.Ports;
using System.IO;

namespace YokozunaProbe
{
    public class SafeSerialPort : SerialPort
    {
        private Boolean userOpen = false;
        private Stream SafeBaseStream = null;

        public void Open()
        {
            base.Open();
            userOpen = true;
            // BaseStream throws once the port is no longer open, so it is captured here.
            SafeBaseStream = BaseStream;
        }


        public Boolean canClose()
        {
            // False only when Open succeeded but the port has since stopped reporting open.
            if (userOpen && !IsOpen)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to releases only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (userOpen && !IsOpen)
            {
                try
                {
                    userOpen = false;
                    if (disposing)
                    {
                        // The stream is closed only on an explicit dispose, not from a finalizer.
                        SafeBaseStream.Close();
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Only UnauthorizedAccessException is caught.
                    System.Console.WriteLine("SafeSerialPorts:Dispose::{0}", ex.Message);
                }
            }
            base.Dispose(disposing);
        }
    }
}
