/*
 * Runs a console on the loopback interface at the port named by TELNET_PORT. A coroutine polls a
 * non-blocking listening socket once a second, serves one client at a time and reads up to 512
 * bytes per poll. A "Name.Method" command sends Method to the GameObject called Name; any other
 * text runs as a Lua script. Log writes lines back to the connected client.
 */
using System;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections;

public class Telnet : MonoBehaviour
{
    public static Telnet inst = null;

    private Socket server;
    private Socket client;
    private bool closed = false;

    IEnumerator ClientService()
    {
        string data = null;
        byte[] bytes = new byte[512];

        while (!closed)
        {
            try
            {
                // With a non-blocking socket, Accept throws SocketException when no connection is
                // pending. The exception is swallowed, client stays null and the loop waits 1 s.
                client = server.Accept();
            }
            catch (SocketException)
            {
            }
            if (closed)
            {
                break;
            }
            if (client == null)
            {
                yield return new WaitForSeconds(1f);
                continue;
            }
            int i = 0;

            while (!closed)
            {
                if (i > 0)
                {
                    // Each Receive chunk is decoded as ASCII and treated as one whole command.
                    data = Encoding.ASCII.GetString(bytes, 0, i);
                    i = 0;
                    bool script = true;
                    if ( data.Contains(".") )
                    {
                        // The text must contain exactly one '.'. For example, "Main
                        // Camera.Shake\r\n" finds "Main Camera" and sends "Shake". A missing
                        // object or more than one dot sends the text to Lua instead.
                        string[] objs = data.Split('.');
                        if ( objs != null && objs.Length == 2 )
                        {
                            GameObject obj = GameObject.Find(objs[0]);
                            if ( obj != null )
                            {
                                script = false;
                                obj.SendMessage( objs[1].Replace( "\r\n" , string.Empty ), SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                    if ( script )
                    {
                        try
                        {
							GameStart.lual.DoString(data);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (!client.Connected)
                {
                    break;
                }
                yield return new WaitForSeconds(1f);
                if (closed)
                {
                    break;
                }
                try
                {
                    // A non-blocking Receive throws when no data is waiting, leaving i at 0. A
                    // return of 0 means the peer closed, which ends the session and closes the
                    // client.
                    i = client.Receive(bytes);

                    if (i <= 0)
                    {
                        break;
                    }
                }
                catch (SocketException)
                {
                }
            }
            client.Close();
            client = null;
        }
    }

    void Awake()
    {
        inst = this;
    }

	void Start ()
    {
        // An unset or non-numeric variable leaves port at 0, and binding to 0 lets the system pick
        // a free port.
        int.TryParse(Environment.GetEnvironmentVariable("TELNET_PORT"), out int port);
        server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        server.Blocking = false;
        server.Bind(new IPEndPoint(IPAddress.Loopback, port));
        server.Listen(1);
        StartCoroutine(ClientService());
    }

    void OnDestroy()
    {
        inst = null;
        // closed is set before the socket closes, so the coroutine exits instead of waiting for
        // another client.
        closed = true;
        server.Close();
    }

    public static void Log( string msg )
    {
        // This Send overload reports failures through error instead of throwing.
        if (inst != null && inst.client != null)
            inst.client.Send(Encoding.UTF8.GetBytes(msg + "\r\n"), SocketFlags.None, out SocketError error);
    }

    public static void LogError( string msg)
    {
        Log(msg);
    }
}
