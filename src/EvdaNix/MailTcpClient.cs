/*
 * Extends TcpClient with the POP3 steps the mailbox needs: Connect reads the greeting, Login sends
 * USER then PASS, and Disconnect sends QUIT and closes. WriteToStream sends command text as ASCII.
 * CompleteResponseFromStream reads the waiting reply into the shared 1 MiB _buffer, copies each
 * chunk into a ReadBuffer and decodes the whole as ASCII. Each command must be followed by one
 * reply read before the next is written, and each check compares only the first three characters
 * with "+OK".
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Text;

namespace MailRadar.EvdaNix
{
	/// <summary>
	/// Summary description for MailTcpClient.
	/// </summary>
	public sealed class MailTcpClient : TcpClient
	{
		private const string _OKString = "+OK";

		private byte[] _buffer = new byte[1024 * 1024]; // was 2K which was kinda small (but fast)

		private int _port;

		private ASCIIEncoding ascii_enc = new ASCIIEncoding();

		/// <summary>
		/// Gathers reply chunks of varying size as separate arrays and joins them into one array of
		/// total_bytes when the reply is decoded.
		/// </summary>
		private sealed class ReadBuffer
		{
			ArrayList buff;
			int total_bytes;
			ASCIIEncoding ascii_enc = new ASCIIEncoding();

			public int Count { get { return total_bytes; } }

			public ReadBuffer()
			{
				total_bytes = 0;
				buff = new ArrayList();
			}
			public string EncodedBuffer()
			{
				return ascii_enc.GetString(ByteBuffer(), 0, Count);
			}

			public string[] Lines()
			{
				return EncodedBuffer().Split(new char[]{'\n'});
			}

			public byte[] ByteBuffer()
			{
				byte[] output = new byte[total_bytes];

				int pos = 0;
				for(int i = 0; i < buff.Count; i++)
				{
					for(int j = 0; j < ((byte[])buff[i]).Length && pos < total_bytes; j++, pos++)
					{
						output[pos] = ((byte[]) buff[i])[j];
					}
				}

				return output;
			}

			public void Add(byte[] bytes, int byte_count)
			{
				// A copy, as the caller reads the next chunk into the same array
				byte[] chunk = new byte[byte_count];
				Array.Copy(bytes, chunk, byte_count);
				buff.Add(chunk);
				total_bytes += byte_count;
			}
		}
			
		/// <summary>
		/// Timeouts are in milliseconds and apply to each blocking Read or Write on the stream; the
		/// port is kept for Connect.
		/// </summary>
		public MailTcpClient(int port, int rec_timeout, int send_timeout)
		{
			_port = port;
			base.ReceiveTimeout = rec_timeout;
			base.SendTimeout = send_timeout;
		}

		public void Connect(string server)
		{
			try 
			{
				base.Connect(server, _port);
	    
				string result = CompleteResponseFromStream();

				if (result.Substring(0,3) != _OKString)
					throw new MailException("Unable to connect to POP3 server : " + server + " : please check the details");
			}
			catch(Exception ex)
			{
				if(ex is MailException)
					throw ex;
				else
					throw new MailException(ex.InnerException, "Unable to connect to " + server + " : " + ex.Message);
			}
		}

		
		// We need a more reliable mechanism to check and setup a connection and login
		// I would rather issue a command then ensure It responds with a +OK with some time limit
		// if it returns it's values quick, then go on, otherwise append to the timeout and try again
		public void Login(string username, string password)
		{
			try
			{
				WriteToStream("USER " + username + "\r\n");
				string result = CompleteResponseFromStream();
				if (result.Substring(0, 3) != _OKString)
					throw new MailException("Unable to login using username " + username);

				WriteToStream("PASS " + password + "\r\n");
				result = CompleteResponseFromStream();
				if (result.Substring(0, 3) != _OKString)
					throw new MailException("Unable to login, password rejected by server.");
			}
			catch(Exception ex)
			{
				if(ex is MailException)
					throw ex;
				else
					throw new MailException(ex.InnerException, "Unable to login using username " + username + " : error = " + ex.Message);
			}
		}

		public void Disconnect()
		{
			try 
			{
				// The finally block closes the socket whether QUIT succeeds, is refused or fails
				// to send.
				WriteToStream("QUIT\r\n");
				string result = CompleteResponseFromStream();

				if (result.Substring(0, 3) != _OKString)
					throw new MailException("Disconnect failed: " + result);	        
			}
			catch(Exception ex)
			{
				if(ex is MailException)
					throw ex;
				else
					throw new MailException(ex.InnerException, "Disconnect failed: " + ex.Message);
			}
			finally
			{
				base.Close();
			}
		}

        public void WriteToStream(string command)
		{
			try 
			{
				// ASCIIEncoding turns characters above 127 into '?', so commands and credentials
				// must be plain ASCII to arrive unchanged.
				byte[] writeBuffer =  ascii_enc.GetBytes(command);
				GetStream().Write(writeBuffer, 0, writeBuffer.Length);
			}
			catch (Exception ex)
			{
				throw new MailException(ex.InnerException, "Write to mailbox failed: " + ex.Message);
			}
		}
		
		public string CompleteResponseFromStream()
		{
			try
			{
				NetworkStream nstream = GetStream();

				ReadBuffer the_buffer = new ReadBuffer();
				
				int all_bytes;
				do
				{
					// A read of 0 bytes means the connection closed, so the loop ends with what
					// has arrived, possibly an empty string. A chunk ending in a line feed with
					// nothing else waiting ends the reply, as with a "+OK\r\n" greeting read in
					// one piece.
					all_bytes = nstream.Read( _buffer, 0, _buffer.Length);
										
					if(all_bytes > 0)
						the_buffer.Add(_buffer, all_bytes); // we don't always get the whole buffer in
				
					// A reply may come in several chunks: read on while more is waiting or the last
					// chunk did not end a line
				} while (all_bytes > 0 && (nstream.DataAvailable || _buffer[all_bytes - 1] != 10));

				
				return the_buffer.EncodedBuffer();
			}
			
			catch(Exception ex)
			{
				// Every failure, a timeout included, is rethrown as MailException carrying only
				// the message text.
				throw new MailException("Reading from mailbox: " + ex.Message);
			}
		}
        
	}
}
