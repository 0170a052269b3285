/*
 * Wraps the import service's REST endpoints for the desktop tool. Each call builds a new
 * RestClient against BASE_URL, which is read from settings on every access, and adds the Token and
 * bearer Authorization headers through AddDefaultHeaders before sending. The fetch methods run
 * synchronously and return the deserialized body. UserLogin and DesignImported post on a
 * BackgroundWorker and return without waiting or seeing the reply.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;

namespace DesktopWebUiV2
{
    class VBScriptResult
    {
        public int returnCode { get; set; }
        public string stdOut { get; set; }
    }

    public class SystemVisionApi
    {
        private string UserID;

        public SystemVisionApi(string userID=null)
        {
            UserID = userID;
        }

        /// <summary>
        /// The access token is read from settings on every request, so a token refreshed between
        /// calls is used by the next one.
        /// </summary>
        private void AddDefaultHeaders(RestRequest request)
        {
            request.AddHeader("Token", TOKEN);
            request.AddHeader("Authorization", "Bearer " + Properties.Settings.Default.auth0AccessToken);
        }

        /// <summary>
        /// Posts an empty body to the import tool endpoint and returns the raw response, so the
        /// caller can check its status.
        /// </summary>
        public IRestResponse<object> UpgradeUser()
        {
            var client = new RestClient();
            client.BaseUrl = BASE_URL;

            var request = new RestRequest(IMPORT_TOOL_API, Method.POST);
            AddDefaultHeaders(request);

            return client.Execute<object>(request);
        }

        public List<ComponentVhdl> GetAllUserSpecificComponents()
        {
            var client = new RestClient();
            client.BaseUrl = BASE_URL;

            var request = new RestRequest(COMPONENTS_API, Method.GET);
            AddDefaultHeaders(request);

            // Data is RestSharp's deserialized body and can be null when the call or the parse
            // fails; callers receive that null.
            var response = client.Execute<List<ComponentVhdl>>(request);

            return response.Data;
        }

        public List<ComponentVhdl> GetAllComponents(string library)
        {
            var client = new RestClient();
            client.BaseUrl = BASE_URL;

            var request = new RestRequest(COMPONENTS_API, Method.GET);
            AddDefaultHeaders(request);
            // With GET, RestSharp sends this parameter in the query string; otherwise the request
            // matches GetAllUserSpecificComponents.
            request.AddParameter("library", library);

            var response = client.Execute<List<ComponentVhdl>>(request);

            return response.Data;
        }

        /// <summary>
        /// Posts the references as JSON and parses the raw body with Newtonsoft into a sequence of
        /// sequences. A null response or body gives null.
        /// </summary>
        public IEnumerable<IEnumerable<ComponentVhdl>> GetComponents(List<ComponentReference> comps)
        {
            var client = new RestClient();
            client.BaseUrl = BASE_URL;

            var request = new RestRequest(COMPONENTS_LIST_API, Method.POST);
            AddDefaultHeaders(request);
            request.AddJsonBody(comps);

            var response = client.Execute(request); 

            if (response == null || response.Content == null) return null;

            return JsonConvert.DeserializeObject<IEnumerable<IEnumerable<ComponentVhdl>>>(response.Content);
        }

        public List<DesignEntity> GetAllDesigns()
        {
            var client = new RestClient();
            client.BaseUrl = BASE_URL;

            var request = new RestRequest(DESIGNS_API, Method.GET);
            AddDefaultHeaders(request);

            var response = client.Execute<List<DesignEntity>>(request);

            // Only a null response object throws here; a failed request still reaches the return,
            // and its Data may be null.
            if(response == null)
            {
                throw new Exception("Request for designs returned null");
            }

            return response.Data;
        }

        public DesignDTO GetDetailedDesign(DesignEntity design)
        {
            var client = new RestClient();
            client.BaseUrl = BASE_URL;

            var request = new RestRequest(DESIGNS_API, Method.GET);
            AddDefaultHeaders(request);
            // The design is requested at its latest revision, taken from design.LatestRevisionID.
            request.AddParameter("designID", design.DesignID);
            request.AddParameter("revisionID", design.LatestRevisionID);

            var response = client.Execute<DesignDTO>(request);

            return response.Data;
        }

        // @param message needs to be a json string.
        public IRestResponse<object> SendMessage(string message)
        {
            var client = new RestClient();
            client.BaseUrl = BASE_URL;

            var request = new RestRequest(USER_MESSAGING_API, Method.POST);
            AddDefaultHeaders(request);
            request.AddJsonBody(message);


            return client.Execute<object>(request);
        }

        /// <summary>
        /// Sends the login outcome as a query flag with the message as the JSON body, replacing a
        /// null message with an empty string. The post runs in the background, so a failure is not
        /// reported back.
        /// </summary>
        public void UserLogin(bool loginSucceeded, string message)
        {
            var request = new RestRequest(USER_MESSAGING_API, Method.POST);
            request.AddParameter("loginSucceeded", loginSucceeded, ParameterType.QueryString);
            request.AddJsonBody(message ?? "");
            AddDefaultHeaders(request);
            PostAsync(request);
        }

        /// <summary>
        /// Posts designID and revisionID as query parameters with an empty JSON body, fire and
        /// forget through PostAsync.
        /// </summary>
        public void DesignImported(string designID, string revisionID)
        {
            var request = new RestRequest(USER_MESSAGING_API, Method.POST);
            request.AddParameter("designID", designID, ParameterType.QueryString);
            request.AddParameter("revisionID", revisionID, ParameterType.QueryString);
            AddDefaultHeaders(request);
            request.AddJsonBody("");
            PostAsync(request);
        }

        /// <summary>
        /// Executes the request on a BackgroundWorker thread and discards the result and any
        /// failure, so the caller returns at once. The client is built on the worker, so BASE_URL
        /// is read there.
        /// </summary>
        private void PostAsync(RestRequest request)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler((object sender, DoWorkEventArgs args) => {
                var client = new RestClient();
                client.BaseUrl = BASE_URL;
                client.Execute(request);
            });
            worker.RunWorkerAsync();
        }

        // The importServiceUrl setting, so a run can point at another server.
        private static Uri BASE_URL { get { return new Uri(Properties.Settings.Default.importServiceUrl); } }

        /// <summary>
        /// Relative resource paths that RestSharp joins to BASE_URL.
        /// </summary>
        private static string COMPONENTS_API = "components";
        private static string COMPONENTS_LIST_API = "components/list";
        private static string DESIGNS_API = "designs";
        private static string IMPORT_TOOL_API = "importtool";
        private static string USER_MESSAGING_API = "usermessaging";

        private static string TOKEN = "5";
    }
}
