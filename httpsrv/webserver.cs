namespace httpsrv
{
	using System;
	using System.Threading;
	using System.Text;
	using System.Net;
	using System.Net.Sockets;
	using System.IO;
	using System.Diagnostics;

	// reads the name=value lines of an ini file
	public class iniAns
	{
		StreamReader sr;
		int LinesOfTxt=0;
		String[] strs=new String[255];

		// 构造函数
		public iniAns(String iniFileName)
		{
			// Create an instance of StreamReader to read from a file.
			sr=new StreamReader(File.OpenRead(iniFileName),System.Text.Encoding.Default);
			while(sr.Peek()>-1)
			{
				strs[LinesOfTxt]=sr.ReadLine();
				if((!strs[LinesOfTxt].StartsWith ("#"))&&(!strs[LinesOfTxt].StartsWith (";"))&&(strs[LinesOfTxt]!=""))
				{
					LinesOfTxt++;
				}
			}

			sr.Close();
		}

		// 根据变量名返回变量值的方法
		public String ValueOf(String cvalue)
		{
			String ret="";

			for(int i=0;i<LinesOfTxt;i++)
			{
				int index=strs[i].IndexOf(cvalue+"=",0,strs[i].Length);
				if(index==0)
				{			
					ret=strs[i].Substring(index+cvalue.Length+1);
					break;
				}
			}

			return ret;
		}
	}//class ini

	public class ClientSocketThread
	{
		public TcpListener tcpl;
		public void HandleThread()
		{
			// This object stores the data about the thread
			// in which it is running.
			Thread t=Thread.CurrentThread;
			Socket sockSendData=null;
			try
			{
				// Process GET request
				// from client socket
				sockSendData = tcpl.AcceptSocket();

				// Response information need to be confirm
				string strLocalIPAddress=((IPEndPoint)sockSendData.LocalEndPoint).Address.ToString();
				int iLocalPort=((IPEndPoint)sockSendData.LocalEndPoint).Port;
				string strLoPort=iLocalPort.ToString();
				
				// Request information for Log...
				string strRSIPAddress=((IPEndPoint)sockSendData.RemoteEndPoint).Address.ToString();				
				int iRequestPort=((IPEndPoint)sockSendData.RemoteEndPoint).Port;
				string strReqPort=iRequestPort.ToString();

				RequestProcessor rp=new RequestProcessor();
				rp.sockSendData=sockSendData;
				rp.RequestID=t.Name;
				// send a GET request and response
				Byte[] tcpbuf = new Byte[4096];
				char[] separator={'\r','\n'};
				string[] sRequest;
				do 
				{
					int recv = sockSendData.Receive(tcpbuf,0,tcpbuf.Length,SocketFlags.None);
					// get a correct HTTP request header
					string Request=ASCII.GetString(tcpbuf,0,recv);
					sRequest=Request.Split(separator);

					string sLog="{0}"+" Request ID=[{1}] {2}->{3} :{4}";
					Console.WriteLine(sLog,SrvMain.strGMTDateTime(),t.Name,((IPEndPoint)sockSendData.RemoteEndPoint).ToString(),((IPEndPoint)sockSendData.LocalEndPoint).ToString(),sRequest[0]);
				} while(rp.ParseRequestAndProcess(sRequest));

				sockSendData.Close();
			}
			catch(SocketException e)
			{
				if(sockSendData!=null)
					sockSendData.Close();
				t.Abort();
			}
		}
		private static Encoding ASCII = Encoding.ASCII;
	}

	// OutKernel SrvInfo
	public class SrvInfo
	{
		private static String WWW_ROOT="CNGDATA/SBIN/CalreNor/";
		private static String CACHE_DIR="servercache/";
		private static String DEFAULT_PAGE="index.htm";
		private static String NO_PAGE="Error_404.htm";
		private static String WRONG_REQUEST_PAGE="Error_404.htm";
		private static String[] SPP_EXTS="php,asp,pl,sh,exe".Split(",".ToCharArray());
		private static String[] APP_HANDLE_EXT=new String[SPP_EXTS.Length];

		public String wwwroot
		{
			get{return WWW_ROOT;}
		}
		public String nopage
		{
			get{return NO_PAGE;}
		}
		public String defaultpage
		{
			get{return DEFAULT_PAGE;}
		}
		public String wrongrequestpage
		{
			get{return WRONG_REQUEST_PAGE;}
		}
		public String cacheDIR
		{
			get{return CACHE_DIR;}
		}
		public String[] sppexts
		{
			get{return SPP_EXTS;}
		}
		public String[] AppHandleExt
		{
			get{return APP_HANDLE_EXT;}
		}
	}

	// Http SrvMain class
	class SrvMain
	{
		[MTAThread]
		static void Main(string[] args)
		{
			try
			{
				// Create SrvInfo Instance
				SrvInfo aSrvInfo=new SrvInfo();

				// ini RequestProcessor SrvInfo
				lock(typeof(RequestProcessor))
				{
					RequestProcessor.aSrvInfo=aSrvInfo;
				}
				// ini interpreter application of each SPP extension
				iniAns Sppini=new iniAns("CNGDATA/MISC/outk/spp.ini");
				for(int j=0;j<aSrvInfo.sppexts.Length;j++)
				{
					aSrvInfo.AppHandleExt[j]=Sppini.ValueOf(aSrvInfo.sppexts[j]);
				}
				TcpListener tcpl;
				if(args.Length==0)
				{
					IPAddress ItSelf=Dns.Resolve("localhost").AddressList[0];
					tcpl=new TcpListener(ItSelf,9292);		
				}
				else
				{
					try
					{
						if(args.Length==1)
						{
							IPAddress ItSelf=Dns.Resolve("localhost").AddressList[0];
							tcpl=new TcpListener(ItSelf,Convert.ToInt32(args[0]));
						}
						else if(args.Length==2)
						{
							tcpl=new TcpListener(IPAddress.Parse(args[0]),Convert.ToInt32(args[1]));
						}
						else
						{
							throw new FormatException();
						}
					}
					catch(Exception e)
					{
						Console.WriteLine("Error: "+e.ToString());
						return;
					}
				}
				
				tcpl.Start();
				Console.WriteLine();
				Console.WriteLine("{0}"+" Server Start",strGMTDateTime());

				int i=0;
				while(true)
				{
					if(tcpl.Pending())
					{
						// This class encapsulates all the details of
						// running the multithreaded server.
						ClientSocketThread connection=new ClientSocketThread();
						connection.tcpl=tcpl;
												
						// This class describes the method that will
						// get called when the thread begins.
						ThreadStart threadstart=
							new ThreadStart(connection.HandleThread);

						// This class controls the background thread that 
						// causes the method to be called
						Thread thread=new Thread(threadstart);
						thread.Name=(i++).ToString();
						thread.Start();
					}
					else
					{
						Thread.Sleep(100);
					}
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Error: "+e.ToString());
			}
		}
		public static string strGMTDateTime()
		{
			DateTime dtmLoc=DateTime.Now.ToUniversalTime().AddHours(8);
			return dtmLoc.Year.ToString()+"/"+dtmLoc.Month+"/"+dtmLoc.Day.ToString()+" "+dtmLoc.Hour.ToString()+":"+dtmLoc.Minute.ToString()+":"+dtmLoc.Second.ToString()+" "+"Beijing Time";
		}
	}

	// RequestProcessor class
	public class RequestProcessor
	{
		private static iniAns Servdll=new iniAns("CNGDATA/MISC/outk/serv.dll");
		private static iniAns Domainini=new iniAns("CNGDATA/domain.ini");

		public static SrvInfo aSrvInfo;
		public Socket sockSendData;

		public string RequestID;

		private void sendContent(FileStream fs,long start,long length)
		{
			try 
			{
				if(length==0||start+length>fs.Length)
				{
						length=Math.Max(fs.Length-start,0);
				}	
				long Maxlength=8192;
				int readCount=0;
				Byte[] socketbuf = new Byte[Maxlength];
				fs.Seek(start,SeekOrigin.Begin);
				do 
				{
					Maxlength=start+length-fs.Position;
					if(Maxlength>=socketbuf.Length)
					{
						readCount = fs.Read(socketbuf,0,socketbuf.Length);
					}
					else
					{
						readCount = fs.Read(socketbuf,0,(int)Maxlength);
					}
				
					sockSendData.Send(socketbuf,0,readCount,SocketFlags.None);
				} while  ( fs.Position!=start+length);
				if(fs.Name.IndexOf(aSrvInfo.cacheDIR)>=0)
				{
					string TMP=fs.Name;
					fs.Close();
					File.Delete(TMP);
				}
			}
			catch(SocketException se)
			{
				// remove cache dir temp file
				if(fs.Name.IndexOf(aSrvInfo.cacheDIR)>=0)
				{
					string TMP=fs.Name;
					fs.Close();
					File.Delete(TMP);
				}
				throw(se);
			}
			catch(IOException ie)
			{
				throw(ie);
			}
			finally
			{
				fs.Close();
			}
		}
		private void sendContent(FileStream fs)
		{
			this.sendContent(fs,0,0);
		}
		// return MIME Type of a file
		private string getMIMEType(string filename)
		{
			string fileraw=filename;
			string MIME="text/html";
			if(filename!="/"&&filename.IndexOf("?")<0)
			{
				// get extension of filename
				int pos=fileraw.LastIndexOf('.')+1;
				fileraw=fileraw.Remove(0,pos);
				if((MIME=Servdll.ValueOf(fileraw))=="")
					MIME="application/"+fileraw;
			}
		
			return MIME;
		}
		private FileStream PreProcessAndSendHeader(string filename,long start,long length)
		{
			Encoding encoding=Encoding.Default;
			Byte[] senddata;
			string status;

			FileStream fs;
			bool fileFound=true;
			try
			{
				if(filename=="/")
				{
					fs=new FileStream(aSrvInfo.wwwroot+aSrvInfo.defaultpage,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
				}
				else if(isCGIorSPP(filename))
				{
					fs=ProcessCGIorSPP(filename);
				}
				else if(File.Exists(aSrvInfo.wwwroot+filename))
				{			
					fs=new FileStream(aSrvInfo.wwwroot+filename,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
				}
				else
				{
					fs=new FileStream(aSrvInfo.wwwroot+aSrvInfo.nopage,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
					fileFound=false;
				}
				
				if(!fileFound)
					status="HTTP/1.1 404 Not Found";
				else if(start==0&&length==0)
					status="HTTP/1.1 200 OK";
				else
					status="HTTP/1.1 206 Partial Content";
				senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
				sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);
			}
			catch(IOException ie)
			{
				fs=new FileStream(aSrvInfo.wwwroot+aSrvInfo.nopage,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
				filename=aSrvInfo.nopage;
				status="HTTP/1.1 302 Found";
				senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
				sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);
				status="Location: http://"+((IPEndPoint)sockSendData.LocalEndPoint).ToString()+"/"+aSrvInfo.nopage;
				senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
				sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);

			}
			catch(ArgumentException ae)
			{
				fs=new FileStream(aSrvInfo.wwwroot+aSrvInfo.wrongrequestpage,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
				filename=aSrvInfo.wrongrequestpage;
				status="HTTP/1.1 302 Found";
				// For Send Header
				senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
				sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);
				status="Location: http://"+((IPEndPoint)sockSendData.LocalEndPoint).ToString()+"/"+aSrvInfo.wrongrequestpage;
				senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
				sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);
			}
			
			// add Date
			status="Date: "+SrvMain.strGMTDateTime();
			senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
			sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);
			
			// add Server 
			status="Server: httpsrv/1.0";
			senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
			sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);

			// add MIME Teller
			status="MIME-Version: 1.0";
			senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
			sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);
			
			// add Content-type
			status="Content-Type: "+getMIMEType(filename);
			senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
			sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);
		
			// add file range
			if(length==0||start+length>fs.Length)
			{
				length=Math.Max(fs.Length-start,0);
			}	
			status="Content-Range: Bytes "+start.ToString()+"-"+(start+length-1).ToString()+"/"+fs.Length.ToString();
			senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
			sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);

			// add Content-Length 
			status="Content-Length: "+length.ToString();
			senddata=encoding.GetBytes((status+"\r\n").ToCharArray());
			sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);
		
			// add a blank line to end the HTTP response Header.
			senddata=encoding.GetBytes(("\r\n").ToCharArray());
			sockSendData.Send(senddata,0,senddata.Length,SocketFlags.None);
			
			return fs;
		}
		
		// return request back to client,means keepalive
		public bool ParseRequestAndProcess(string[] RequestLines)
		{
			// explain the first line of request
			char[] token={' '};
			string[] sRequestHead=RequestLines[0].Split(token);
			// we only support access method "GET".
			if(sRequestHead[0]=="GET")
			{
				// check Range
				long start=0;
				long length=0;
					
				foreach(string aLine in RequestLines)
				{
					if(aLine.StartsWith("Range:"))
					{
						// range of file
						string range=aLine.Substring(aLine.IndexOf("=")+1);
						string[] msg=range.Split('-');
						try
						{
							start=Convert.ToInt64(msg[0]);
							if(msg[1]!="")
								length=Convert.ToInt64(msg[1])-start+1;
						}
						catch(FormatException)
						{
							// a range without its start, or several ranges: send the whole file
							start=0;
							length=0;
						}
					}
				}
				// check if the request is a vaild request
				if(sRequestHead.Length>1&&isRequestSecurity(sRequestHead[1]))
				{
					// check if our Domain
					if(sRequestHead[1].ToLower().IndexOf(Domainini.ValueOf("xinkaodomain").ToLower())>0)
					{
						string dispfile=sRequestHead[1].ToLower().Substring(sRequestHead[1].ToLower().IndexOf(Domainini.ValueOf("xinkaodomain").ToLower())+Domainini.ValueOf("xinkaodomain").ToLower().Length);
						// process the request
						sendContent(PreProcessAndSendHeader(dispfile,start,length),start,length);
					}
					else
					{
						sendContent(PreProcessAndSendHeader(aSrvInfo.wrongrequestpage,0,0),0,0);
					}
				}
				else
				{
					sendContent(PreProcessAndSendHeader(aSrvInfo.wrongrequestpage,0,0),0,0);
				}
			}
			// we only accept request "HEAD"
			else if(sRequestHead[0]=="HEAD")
			{
				// check if the request is a vaild request
				if(sRequestHead.Length>1&&isRequestSecurity(sRequestHead[1]))
				{
					PreProcessAndSendHeader(sRequestHead[1],0,0).Close();
				}
			}
				
			foreach(string aLine in RequestLines)
			{
				if(aLine.StartsWith("Connection:"))
				{
					string Connection=aLine.Substring("Connection: ".Length);
					if(Connection=="Keep-Alive")
					{
						return true;
					}
				}
			}
			
			return false;
		}
		// check if the request is a vaild request
		private bool isRequestSecurity(String strRequest)
		{
			// Prevent the dir we don't open to public
			if(strRequest.IndexOf("..")>=0)
			{
				return false;
			}
			return true;
		}
		// check if a CGI Request Or a SPP Request
		// support *.php,*.perl..
		// similar to *.cgi
		private bool isCGIorSPP(string filename)
		{
			// if it has '?',it's cgi request
			if(filename.IndexOf("?")>=0)
			{
				return true;
			}
			// if the file is registed an interpreter application
			string exten=filename.Substring(filename.LastIndexOf(".")+1);
			for(int i=0;i<aSrvInfo.sppexts.Length;i++)
			{
				if(exten==aSrvInfo.sppexts[i]&&aSrvInfo.AppHandleExt[i]!="")
				{
					return true;
				}
			}
			return false;
		}

		// Process CGI or SSP
		private FileStream ProcessCGIorSPP(string filename)
		{
			string[] CGIRequest=new String[2];
			
			try
			{
				// simple kernel address filter
				if(filename.IndexOf("?")>=0)
				{
					CGIRequest[0]=filename.Substring(0,filename.IndexOf("?"));
					CGIRequest[1]=filename.Substring(filename.IndexOf("?")+1);
				}
				else
				{
					CGIRequest[0]=filename;
					CGIRequest[1]="";
				}
				// remove all '+',because we don't support CGI *.exe
				while (CGIRequest[1].IndexOf("+")>=0)
				{
					CGIRequest[1]=CGIRequest[1].Replace("+"," ");
				}
		
				Process process=new Process();
				// get exten name
				string exten="";
				if(CGIRequest[0].LastIndexOf(".")>=0)
				exten=CGIRequest[0].Substring(CGIRequest[0].LastIndexOf(".")+1);
				// check if a .cgi request
				if(exten!=""&&exten!="exe")
				{
					// choose a Extension binding exe to run it.
					for(int i=0;i<aSrvInfo.sppexts.Length;i++)
					{
						if(exten==aSrvInfo.sppexts[i])
						{
							// hangdle .shell script
							if(aSrvInfo.AppHandleExt[i]=="shell")
							{
								process.StartInfo.FileName=aSrvInfo.wwwroot+CGIRequest[0].Remove(0,1);
								process.StartInfo.Arguments=CGIRequest[1];
								break;
							}
							else
							{
								process.StartInfo.FileName=aSrvInfo.AppHandleExt[i];
								process.StartInfo.Arguments=aSrvInfo.wwwroot+CGIRequest[0].Remove(0,1)+" "+CGIRequest[1];
								break;
							}
						}
					}
				}
				else
				{
					process.StartInfo.FileName=aSrvInfo.wwwroot+CGIRequest[0].Remove(0,1);
					process.StartInfo.Arguments=CGIRequest[1];
				}
				process.StartInfo.UseShellExecute=false;
				process.StartInfo.CreateNoWindow=true;
				process.StartInfo.RedirectStandardOutput=true;
				// Handle Working Directory for DOS apps.
				process.StartInfo.WorkingDirectory=process.StartInfo.FileName.Substring(0,process.StartInfo.FileName.LastIndexOf("/")+1);

				process.Start();
				string st=process.StandardOutput.ReadToEnd();
				// create temp dir for redirect output
				if(!Directory.Exists(aSrvInfo.wwwroot+aSrvInfo.cacheDIR))
				{
					Directory.CreateDirectory(aSrvInfo.wwwroot+aSrvInfo.cacheDIR);
				}
				FileStream fs=new FileStream(aSrvInfo.wwwroot+aSrvInfo.cacheDIR+RequestID+process.Id.ToString(),FileMode.Create,FileAccess.ReadWrite,FileShare.ReadWrite);
				byte[] outbytes=System.Text.Encoding.Default.GetBytes(st);
				fs.Write(outbytes,0,outbytes.Length);
				return fs;
			}
			catch(System.Runtime.InteropServices.ExternalException ee)
			{
				throw new IOException();
			}
			catch(System.SystemException se)
			{
				throw new ArgumentException();
			}
		}
	}
}
