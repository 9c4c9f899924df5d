/*
 * Tests the MailBox POP3 client against ScriptedPop3, an in-process server that answers each
 * command with chunks chosen by the test. This makes it possible to produce replies split across
 * writes, connections cut mid-reply, and mailboxes that change between sessions. The server thread
 * accepts one connection at a time, logs each command and plays the test's answer for it. Standard
 * builds LIST, TOP and RETR replies from the message texts the test passes in. Each test logs in
 * through Connected, reads mail through Retrieve, and then checks the messages kept or the
 * commands the server saw.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MailRadar;
using MailRadar.EvdaNix;
using Xunit;

// A POP3 server on a free loopback port. Each command (the greeting is the empty command) gets
// the reply the test gives, written in the given chunks a pause apart; a null chunk closes the
// connection. Commands are logged.
sealed class ScriptedPop3 : IDisposable
{
	/// <summary>
	/// Port 0 lets the system pick a free loopback port, and the Port property reads the chosen
	/// number back once Start has run.
	/// </summary>
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly Func<string, string[]> answer;
	/// <summary>
	/// The list is synchronized because the server thread adds to it while the test thread reads it
	/// with ToArray.
	/// </summary>
	public readonly ArrayList Commands = ArrayList.Synchronized(new ArrayList());

	public ScriptedPop3(Func<string, string[]> answer)
	{
		this.answer = answer;
		listener.Start();
		Thread server = new Thread(Serve);
		server.IsBackground = true;
		server.Start();
	}

	public int Port
	{
		get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
	}

	// The usual replies for messages numbered from 1
	public static string[] Standard(string command, params string[] messages)
	{
		string[] words = command.Split(' ');
		if (words[0] == "LIST")
		{
			// Each message gives a line of its number and its string length as its size. For
			// example, two messages of 80 characters give "1 80" and "2 80", followed by the "."
			// terminator.
			string list = "+OK\r\n";
			for (int i = 0; i < messages.Length; i++)
				list += (i + 1) + " " + messages[i].Length + "\r\n";
			return new[] { list + ".\r\n" };
		}
		if (words[0] == "TOP")
		{
			string message = messages[int.Parse(words[1]) - 1];
			// The reply keeps everything up to and including the first empty line, so a TOP reply
			// carries the headers only.
			return new[] { "+OK\r\n" + message.Substring(0, message.IndexOf("\r\n\r\n") + 4) + ".\r\n" };
		}
		if (words[0] == "RETR")
			return new[] { "+OK\r\n" + messages[int.Parse(words[1]) - 1] + ".\r\n" };
		// Every other command gets a bare "+OK": the greeting (the empty command), USER, PASS and
		// QUIT.
		return new[] { "+OK\r\n" };
	}

	void Serve()
	{
		try
		{
			while (true)
			{
				// Only one client is served at a time, so a second session, as in the limit test,
				// is accepted only after the first has closed.
				using (TcpClient client = listener.AcceptTcpClient())
				{
					NetworkStream stream = client.GetStream();
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					// The greeting goes out first, for the empty command. A command is logged only
					// after its reply was written in full and only if it is not QUIT, so QUIT and
					// any command whose answer closes the connection never appear in Commands. A
					// null from ReadLine means the client closed the connection, which ends the
					// session.
					for (string command = ""; command != null && Reply(stream, command) && command != "QUIT"; command = reader.ReadLine())
						Commands.Add(command);
				}
			}
		}
		catch (Exception)
		{
			// the listener was stopped
		}
	}

	bool Reply(NetworkStream stream, string command)
	{
		foreach (string chunk in answer(command))
		{
			// A null chunk stops the writing and makes the loop in Serve end, which closes the
			// connection partway through the reply.
			if (chunk == null)
				return false;
			byte[] bytes = Encoding.ASCII.GetBytes(chunk);
			stream.Write(bytes, 0, bytes.Length);
			// The pause after every chunk makes each chunk reach the client as a separate read, so
			// the client has to assemble the reply itself.
			Thread.Sleep(150);
		}
		return true;
	}

	public void Dispose()
	{
		// Stopping the listener makes the blocked AcceptTcpClient throw, and that exception ends
		// the server thread through the catch in Serve.
		listener.Stop();
	}
}

public class MailBoxTests
{
	static string Message(int n)
	{
		return "From: Sender <sender" + n + "@example.org>\r\nSubject: Message " + n + "\r\nMessage-Id: <" + n + "@example.org>\r\n\r\nBody " + n + ".\r\n";
	}

	static MailBox Connected(ScriptedPop3 server)
	{
		MailBox mailBox = new MailBox(server.Port, 5000, 5000);
		mailBox.ConnectAndLogin("127.0.0.1", "user", "pass");
		return mailBox;
	}

	static void Retrieve(MailBox mailBox, int retrieval, int maxEmails)
	{
		mailBox.RetrieveMessages(retrieval, 0, new Account.MailBoxCallBack(null, new Account()), maxEmails, int.MaxValue / 1024);
	}

	[Fact]
	public void ReplyInSeveralChunksIsReadWhole()
	{
		// The status line of the USER reply is split inside "+OK", so the client has to join the
		// chunks before it checks the status.
		using (ScriptedPop3 server = new ScriptedPop3(c => c.StartsWith("USER") ? new[] { "+O", "K user\r\n" } : ScriptedPop3.Standard(c, Message(1), Message(2))))
		{
			MailBox mailBox = Connected(server);
			Assert.Equal(2, mailBox.List().Count);
		}
	}

	// The headers-only reply ends before its terminator has arrived
	[Fact]
	public void HeadersOnlyReadsTheRestOfEachReplyBeforeTheNextCommand()
	{
		using (ScriptedPop3 server = new ScriptedPop3(c =>
		{
			string reply = ScriptedPop3.Standard(c, Message(1), Message(2))[0];
			// The TOP reply is sent without its final ".\r\n", and that terminator follows as a
			// second chunk 150 ms later.
			return c.StartsWith("TOP") ? new[] { reply.Substring(0, reply.Length - 3), ".\r\n" } : new[] { reply };
		}))
		{
			MailBox mailBox = Connected(server);
			Retrieve(mailBox, (int)MailBox.message_retrieval.HeadersOnly, -1);
			mailBox.Disconnect();
			Assert.Equal(new[] { "<1@example.org>", "<2@example.org>" }, new[] { mailBox.EmailMessages[0].MessageId, mailBox.EmailMessages[1].MessageId });
			// The exact command log shows that nothing was sent early and nothing was repeated, so
			// each TOP reply was read through its late terminator before the next command went
			// out.
			Assert.Equal(new[] { "", "USER user", "PASS pass", "LIST", "TOP 1 0", "TOP 2 0" }, server.Commands.ToArray());
		}
	}

	// The server closes the connection in the middle of a reply
	[Theory]
	[InlineData((int)MailBox.message_retrieval.HeadersAndBody, "RETR", "+OK\r\nSubject: cut\r\n")]
	[InlineData((int)MailBox.message_retrieval.HeadersOnly, "TOP", "+OK\r\nSubject: cut\r\n\r\n")]
	public void ConnectionClosedDuringARetrieveIsAnError(int retrieval, string command, string part)
	{
		// For the chosen command, the server writes part of a reply and then closes the
		// connection.
		using (ScriptedPop3 server = new ScriptedPop3(c => c.StartsWith(command) ? new[] { part, null } : ScriptedPop3.Standard(c, Message(1))))
		{
			MailBox mailBox = Connected(server);
			Exception error = null;
			// The retrieval runs on its own thread so that a client that hangs fails the Join
			// timeout instead of blocking the test run.
			Thread reader = new Thread(() => { try { Retrieve(mailBox, retrieval, -1); } catch (Exception e) { error = e; } });
			reader.IsBackground = true;
			reader.Start();
			Assert.True(reader.Join(10000));
			Assert.IsType<MailException>(error);
		}
	}

	// A new message listed before a known one, with the limit reached at the new one
	[Fact]
	public void LimitReachedKeepsTheKnownMessagesNotReached()
	{
		int sessions = 0;
		using (ScriptedPop3 server = new ScriptedPop3(c =>
		{
			if (c == "")
				sessions++;
			// The session counter goes up on each greeting. The first session lists only message
			// 1; later sessions list the new message 2 ahead of message 1.
			return sessions == 1 ? ScriptedPop3.Standard(c, Message(1)) : ScriptedPop3.Standard(c, Message(2), Message(1));
		}))
		{
			MailBox mailBox = Connected(server);
			Retrieve(mailBox, (int)MailBox.message_retrieval.HeadersAndBody, -1);
			mailBox.Disconnect();

			int deleted = 0;
			mailBox.DeleteMessageEvent += delegate { deleted++; };
			mailBox.ConnectAndLogin("127.0.0.1", "user", "pass");
			// A limit of 1 is reached at the new message, which is listed first.
			Retrieve(mailBox, (int)MailBox.message_retrieval.HeadersAndBody, 1);
			mailBox.Disconnect();

			// The known message 1 has to stay: no delete event fires, and both messages remain.
			Assert.Equal(0, deleted);
			Assert.Equal(2, mailBox.EmailMessages.Count);
		}
	}
}
