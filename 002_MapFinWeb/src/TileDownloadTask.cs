/*
 * Downloads one map tile. Run sends an HTTP GET to the stored URL, reads the whole body into a
 * byte array and sets taskState to complete or failed. The finally block always hands the task to
 * the callback, on the thread that ran it, whether the download succeeded, returned early on a 404
 * or threw.
 */
using System;
using Java.Net;
using Java.IO;

using Java.Lang;
using Java.Util.Concurrent;

namespace MapFinWeb
{
    public class TileDownloadTask: Java.Lang.Object,IRunnable
    {
        /// <summary>
        /// Left at the default 0, which is the constructor's initial state.
        /// </summary>
        public int TASK_ONGOING ;
        public int TASK_COMPLETE = 1;
        public int TASK_FAILED = 2;

        string myUrl ;
        int x;
        int y;
        int z;

        DownloadTaskFinishedCallback callback;
        public int taskState; //0 ongoing; 1 complete; 2 failed
        byte[] file;
        public TileDownloadTask(string myUrl, 
            DownloadTaskFinishedCallback callback,
                                int x, int y, int z)
        {
            taskState = TASK_ONGOING;
        this.myUrl=myUrl;
        this.callback = callback;
        this.x = x;
        this.y = y;
        this.z = z;
        }

        public void RunB()
        {

        }
        public void Run()
        {
        try    
        {
        try {
        URL url=new URL(myUrl);
        HttpURLConnection httpConnection = (HttpURLConnection)url.OpenConnection();
        // Timeouts are in milliseconds: 10 s between reads and 12 s to connect.
        httpConnection.ReadTimeout = 10000;
        httpConnection.ConnectTimeout=12000;
        httpConnection.RequestMethod = "GET";
        httpConnection.Connect();
        
        // A 404 fails the task without reading the body. The return still passes through the
        // finally block that notifies the callback.
        if (httpConnection.ResponseCode ==
                HttpStatus.NotFound) 
        {
        taskState = TASK_FAILED;
        return;
        }
        //ok, go on
        
        using (System.IO.Stream input= httpConnection.InputStream)
        {
        byte[] buffer=new byte[4096];
        ByteArrayOutputStream output =new ByteArrayOutputStream();
        while(true) 
        {
        int readBytes = input.Read(buffer, 0, 4096);

        // Read returns 0 or less at end of stream. Until then, chunks of up to 4096 bytes are
        // appended in order.
        if (readBytes<=0) break;
        output.Write(buffer, 0, readBytes);
        }
        output.Flush();
        file=output.ToByteArray();
        output.Close();
        taskState = TASK_COMPLETE;
        }
        }
        catch (SocketTimeoutException e) 
        {
        taskState = TASK_FAILED;
        }
        catch (MalformedURLException e)
        {
        taskState = TASK_FAILED;
        }
        catch (System.Exception e)
        {
        // Any other error also fails the task, so file stays null unless taskState is complete.
        taskState = TASK_FAILED;
        }
        }
        finally
        {
            if (callback != null) callback.handleDownload(this);
        }
        }


        public string getUrl()
        {
            return myUrl;
        }
        public byte[] getFile()
        {
            return file;
        }
        public int getX()
        {
            return x;
        }
        public int getY()
        {
            return y;
        }
        public int getZ()
        {
            return z;
        }
        public int getState()
        {
            return taskState;
        }
    }
}
