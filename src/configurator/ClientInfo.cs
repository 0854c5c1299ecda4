/*
 * ClientInfo holds one client's id, repository path and state. It is built either empty, with
 * state "off", or from the lowercased param table the configuration parser produces for that
 * client. ClientInfoList is a typed list of these objects with no members of its own.
 */
namespace com.hp.btb.cee.configurator {

	using System;
	using System.Collections;
	using System.Text;
	using DEBUG=System.Diagnostics.Debug;

    /// <summary>
	/// This class is configuration/property for Client
	/// <p>CLIENT_STATE</p> - possible states for Client ("on"/"off")
	/// <p>ID</p> - Client's ID
	/// <p>REPOSITORY_PATH</p> - Client's repository path
	/// </summary>
	public class ClientInfo {

        public const string CLIENT_ON_STATE = "on";
        public const string CLIENT_OFF_STATE = "off";

		public const string REPOSITORY_PROPERTY_NAME = "repository";
        public const string STATE_PROPERTY_NAME = "state";

		private string repositoryPath;
        private string state;
		private string id;

		/// <summary>
		/// Starts with an empty id and path and the "off" state.
		/// </summary>
		public ClientInfo() 
		{
			this.id = "";
			this.repositoryPath = "";
            this.state = CLIENT_OFF_STATE;
		}

		/// <summary>
		/// Throws when "repository" or "state" is absent, or when state is empty; an empty
		/// repository path is accepted, and state is not checked against "on" or "off".
		/// </summary>
		public ClientInfo(string clientId,  Hashtable configParams) 
		{
			this.id = clientId;
			this.repositoryPath = (string)configParams[REPOSITORY_PROPERTY_NAME];
            this.state = (string)configParams[STATE_PROPERTY_NAME];
			if((repositoryPath == null)||(state == null))
				throw new Exception("Cannot create ClientInfo due to missing required properties");
			if(state.Length == 0)
				throw new Exception("Cannot create ClientInfo due to Empty required properties");
		}

		/// <summary>
		/// Each client becomes "ClientInfo-" plus a newline and pipe-delimited fields, which the
		/// config logging strings append one after another.
		/// </summary>
		public override string ToString() 
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("ClientInfo-\n");
			sb.Append("id="+ id +"|");
            sb.Append("state=" + state + "|");
			sb.Append("path=" +repositoryPath + "|");
			return sb.ToString();
		}
        #region properties
        public string State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }
		public string ID {
			get {
				return id;
            }
            set
            {
                id = value;
            }
		}
		
		public string RepositoryPath {
			get {
				return repositoryPath;
            }
            set
            {
                repositoryPath = value;
            }
		}
        
        #endregion
	}

	public class ClientInfoList : System.Collections.Generic.List<ClientInfo>
	{
		public ClientInfoList() : base(){}
	}
}
