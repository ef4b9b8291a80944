/*
 * Runs account sign-up and login against a remote login service, then game login and reward
 * collection, through one queue of WWW requests that Update polls each frame. Start keeps the
 * first instance as a persistent singleton and queues three setup downloads: server time, the
 * input-validation rules for each data type, and the error-message table. Init waits for a
 * tracking ID and the loaded messages, then finds the form objects; after that, Update keeps the
 * verify panel in step with errorLists. Each request sends an encoded payload plus a public_key
 * hash built from the payload, input fragments, the game time in minutes and a fixed string. A
 * good login or sign-up leads to GameLogin, then AddReward or VerifyReward, whose reply raises
 * RewardAction for each reward and then acknowledges the rewards it handled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class CommonUIDManager : MonoBehaviour
{
    /// <summary>
    /// Server time parsed from the time response. TryParse leaves it at 0 when the text is not a
    /// number.
    /// </summary>
    public long baseTime;
    /// <summary>
    /// Server time advanced in Update by whole seconds of device time. Divided by 60, it is the
    /// minute part of every public key.
    /// </summary>
    public long gameTime;
    /// <summary>
    /// Device clock value at the last sync. It only moves forward by whole seconds, so fractions of
    /// a second carry over to the next sync.
    /// </summary>
    public float deviceTime;
    /// <summary>
    /// Stays false until Init finds the UI objects. Update calls Init until then and ModifyVerifyLE
    /// afterwards.
    /// </summary>
    public bool inited;
    /// <summary>
    /// Set once a game-login response passes checks. After that, GameLogin only hides the canvas.
    /// </summary>
    public bool logined;

    /// <summary>
    /// Called once for each complete reward item with the reward, status and received-date strings.
    /// Start replaces it with a no-op, so anything assigned before Start is lost.
    /// </summary>
    public Action<string, string, string> RewardAction;

    private GameObject CommonUID_CANVAS;
    private GameObject Verify_LE;
    private Text uiText_Verify;
    /// <summary>
    /// Email and password are stored from the last SignUp or Login call before they are validated.
    /// </summary>
    public string email = string.Empty;
    public string password = string.Empty;
    /// <summary>
    /// Stays empty until a login or sign-up reply supplies a uid. While it is empty, GameLogin,
    /// AddReward and VerifyReward stop early.
    /// </summary>
    public string commonUID = string.Empty;
    /// <summary>
    /// These hold the first and second lines of the last reply passed to VerifyRequestError. The
    /// Did handlers compare the second line with a hash they rebuild from the first.
    /// </summary>
    public string downloadData = string.Empty;
    public string downloadPublicKey = string.Empty;
    /// <summary>
    /// Messages shown by ModifyVerifyLE. The list is replaced with a new one at the start of SignUp
    /// and Login and when a server error code arrives.
    /// </summary>
    public List<string> errorLists = new List<string>();
    /// <summary>
    /// Keys have the form "domain_code" or "input_form_N…". Init does not finish while this is
    /// empty.
    /// </summary>
    private Dictionary<string, string> errorMessages = new Dictionary<string, string>();
    /// <summary>
    /// Only the head is checked each frame, so response actions run strictly in the order requests
    /// were queued.
    /// </summary>
    private List<RequestData> requestQueue = new List<RequestData>();
    /// <summary>
    /// Maps each type name to its inclusive length range and pattern, as loaded from the data-type
    /// list response.
    /// </summary>
    private Dictionary<string, DataType> datatypeList = new Dictionary<string, DataType>();

    /// <summary>
    /// Sent as service_id and mixed into the key fragments of game-login and reward requests.
    /// </summary>
    public readonly int serviceID = 1;
    readonly string URL_REWARD_ADD = "https://login-api.example/library/login_api/reward_add.php";
    readonly string URL_REWARD_VERIFY = "https://login-api.example/library/login_api/reward_verify.php";
    readonly string URL_REWARD_RECEIVED = "https://login-api.example/library/login_api/reward_received.php";
    readonly string URL_LOGIN = "https://login-api.example/library/login_api/login.php";
    readonly string URL_SIGNUP = "https://login-api.example/library/login_api/signup.php";
    readonly string URL_GAME_LOGIN = "https://login-api.example/library/login_api/game_login.php";
    readonly string URL_TRANS_TO_JP_FROM_ERROR = "https://login-api.example/library/login_api/trans_to_jp_from_error.php";
    readonly string URL_DATATYPE_LIST = "https://login-api.example/library/login_api/get_datatype_list.php";
    readonly string URL_TIME = "https://login-api.example/library/login_api/time.php";

    #region Singleton Pattern

    static public CommonUIDManager instance = null;
    /// <summary>
    /// The first instance becomes the singleton. Later copies destroy their own object, so the
    /// queue and login state live in one object that survives scene loads.
    /// </summary>
    void Start ()
    {
        // add singleton object controll.
        if ( instance != null ) {
            Destroy ( this.gameObject );
            return;
        }
        instance = this;
        DontDestroyOnLoad ( this.gameObject );
        gameObject.name = this.GetType().ToString();

        // download conf
        DownloadConf();

        // modify instanceField
        RewardAction = (string reward, string status, string date) => {};
    }

    #endregion

    #region StartFunctions

    /// <summary>
    /// Queues three GET requests whose actions fill baseTime, datatypeList and errorMessages. They
    /// run in this order.
    /// </summary>
    void DownloadConf ()
    {
        // time
        RequestData request = new RequestData();
        request.www = new WWW ( URL_TIME );
        request.action = (string text) => {
            // gameTime and deviceTime are reset together, so Update measures elapsed time from the
            // moment the reply is handled.
            long.TryParse ( text, out baseTime );
            gameTime    = baseTime;
            deviceTime  = Time.realtimeSinceStartup;
        };
        requestQueue.Add ( request );

        // datatypeList
        request = new RequestData();
        request.www = new WWW ( URL_DATATYPE_LIST );
        request.action = (string text) => {
            // The decoded payload must be a dictionary of type name to a min/max/reg dictionary.
            // Otherwise datatypeList stays empty, and every input check returns code 1.
            var obj = EncryptUtility.DecodePayload ( text ) as Dictionary<string, object>;
            if ( obj == null ) {
                return;
            }
            foreach( var item in obj ) {
                var item_dic = item.Value as Dictionary<string, object>;
                DataType dt = new DataType();
                int.TryParse ( item_dic["min"].ToString(), out dt.min );
                int.TryParse ( item_dic["max"].ToString(), out dt.max );
                dt.reg = item_dic["reg"].ToString();
                datatypeList.Add ( item.Key, dt );
            }
        };
        requestQueue.Add ( request );
        
        // error message
        request = new RequestData();
        request.www = new WWW ( URL_TRANS_TO_JP_FROM_ERROR );
        request.action = (string text) => {
            // Replaces the whole table. Init stays blocked until this gives at least one entry.
            errorMessages = CSVUtility.ParseKVS ( text );
        };
        requestQueue.Add ( request );
    }
    /// <summary>
    /// Looks up the key "domain_errorcode", for example domain "login" with code "3" gives
    /// "login_3". An empty or unknown code adds nothing, so errorLists can stay empty after a
    /// failure and the verify panel stays hidden.
    /// </summary>
    void AddErrorMessage ( string domain, string errorcode ) 
    {
        if ( errorcode == string.Empty ) {
            return;
        }

        if ( errorMessages.ContainsKey ( domain + "_" + errorcode ) ) {
            errorLists.Add ( errorMessages[ domain + "_" + errorcode ] );
        }
    }

    /// <summary>
    /// Checks only the head request. On error it logs the address, the parameters (with email_pw
    /// shown as ***) and the error, then opens the server error dialog and drops the request
    /// without running its action, so any chained step stops. On completion it logs the result and
    /// runs the action. Otherwise it waits for the next frame.
    /// </summary>
    private void ProcessRequest ()
    {
        if ( requestQueue.Count == 0 ) {
            return;
        }

        RequestData req = requestQueue[0];
        if ( req.www.error != null ) {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("url:" + req.www.url);
            builder.AppendLine("param:");
            if ( req.param != null ) {
                foreach ( var item in req.param ) {
                    builder.AppendLine(item.Key + " = " + ( item.Key == "email_pw" ? "***" : item.Value ) );
                }
            }
            builder.AppendLine("err:" + req.www.error);
            Debug.LogError(builder.ToString());
            ServerManager.instance.ServerErrorDialog();

            req.www.Dispose();
            // The request is removed only after its action has run. Actions only append follow-up
            // requests to the tail, so index 0 is still this request.
            requestQueue.RemoveAt(0);
        } else if ( req.www.isDone ) {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("url:" + req.www.url);
            builder.AppendLine("param:");
            if ( req.param != null ) {
                foreach ( var item in req.param ) {
                    builder.AppendLine(item.Key + " = " + ( item.Key == "email_pw" ? "***" : item.Value ) );
                }
            }
            builder.AppendLine("result:" + req.www.text);
            Debug.Log(builder.ToString());
            if ( req.action != null ) {
                req.action(req.www.text);
            }
            req.www.Dispose();
            requestQueue.RemoveAt(0);
        } else {
            // still loading.
        }
    }

    /// <summary>
    /// Sync example: deviceTime is 10.0 and now is 12.7, so elapsed is 2. gameTime gains 2,
    /// deviceTime becomes 12.0, and the remaining 0.7 is counted at a later sync.
    /// </summary>
    void Update ()
    {
        // Gametime synk
        if ( Time.realtimeSinceStartup - deviceTime >= 1 ) {
            long elapsed = (long) ( Time.realtimeSinceStartup - deviceTime );
            gameTime += elapsed;
            deviceTime += elapsed;
        }

        // request for each frame
        ProcessRequest();

        // logic start
        if(!inited) {
            // Init is retried every frame until its conditions are met.
            Init ();
        } else {
            ModifyVerifyLE ();
        }
    }

    /// <summary>
    /// Returns early until IDManager exists with a non-empty trackingID and errorMessages has
    /// loaded. If the message request fails, errorMessages stays empty, so this keeps returning and
    /// inited stays false.
    /// </summary>
    void Init () 
    {
        // player has id ?
        if(IDManager.instance == null) {
            return;
        }
        if(IDManager.instance.trackingID == string.Empty) {
            return;
        }
        if(errorMessages.Count == 0) {
            return;
        }

        // form setting
        CommonUID_CANVAS = base.gameObject.FindDeep ( "CommonUID_CANVAS" );
        Verify_LE = base.gameObject.FindDeep ( "Form_VLG" ).FindDeep ( "Verify_LE" );
        uiText_Verify = base.gameObject
            .FindDeep ( "Form_VLG" )
            .FindDeep ( "Verify_LE" )
            .FindComponent<Text> ( "Text" );

        inited = true;
    }
    #endregion

    #region CastFunctions
    
    // Form Action Group
    /// <summary>
    /// フォームを開く
    /// </summary>
    /// <param name="message">     メッセージ</param>
    public void ActionOpenForm ( string message )
    {
        // CommonUID_CANVAS is assigned in Init, so this call depends on inited already being true.
        CommonUID_CANVAS.SetActive ( true );
    }
    /// <summary>
    /// SignUp ボタンを押したときの処理
    /// </summary>
    /// <param name="message">     メッセージ</param>
    // Message : null
    public void ActionSignUp ( string message )
    {
        // Reads the current text of the email and password InputFields under Form_VLG and passes
        // it on. ActionLogin does the same for Login.
        var form = gameObject.FindDeep ( "Form_VLG", false );
        var inputEmail      = form.FindDeep ( "Email_LE", false ).FindComponent<InputField> ( "InputField", false );
        var inputPassword   = form.FindDeep ( "Password_LE", false ).FindComponent<InputField> ( "InputField", false );
        SignUp ( inputEmail.text, inputPassword.text );
    }
    /// <summary>
    /// Login ボタンを押したときの処理
    /// </summary>
    /// <param name="message">     メッセージ</param>
    // Message : null
    public void ActionLogin ( string message )
    {
        var form = gameObject.FindDeep ( "Form_VLG", false );
        var inputEmail      = form.FindDeep ( "Email_LE", false ).FindComponent<InputField> ( "InputField", false );
        var inputPassword   = form.FindDeep ( "Password_LE", false ).FindComponent<InputField> ( "InputField", false );
        Login ( inputEmail.text, inputPassword.text );
    }
    /// <summary>
    /// Verify ふぉーむが見えるかどうかの処理
    /// </summary>
    void ModifyVerifyLE ()
    {
        // The panel is visible only while errors exist, and it shows one message per line.
        if ( errorLists.Count == 0) {
            Verify_LE.SetActive ( false );
            uiText_Verify.text = string.Empty;
            return;
        }
        Verify_LE.SetActive ( true );
        StringBuilder listString = new StringBuilder();
        for ( int i = 0; i < errorLists.Count; i++ ) {
            listString.AppendLine ( errorLists[i] );
        }
        uiText_Verify.text = listString.ToString();
    }

    #endregion

    #region RequestResult


    // only inputform
    /// <summary>
    /// 入力されてたデータが超綺麗かどうか
    /// </summary>
    /// <param name="data">国民が打ち込んだキレイなデータ</param>
    /// <param name="type">データの形式</param>
    private int _VerifyInputDataType (string data, string type) {
        // Return codes: 0 passes, 1 means an unknown type, 2 means the length is outside the
        // inclusive min..max range, and 3 means the format does not match. Checks run in that
        // order, so a three-character password with a min of 6 returns 2 before the pattern is
        // tried.
        if ( datatypeList.ContainsKey(type) == false ) {
            return 1;
        }
        int dataLength = data.Length;
        if( dataLength < datatypeList[type].min || dataLength > datatypeList[type].max ) {
            return 2;
        }
        switch ( type ) {
            // "digit" is checked with int.TryParse and not a pattern. "12a" returns 3, and so do
            // all-digit strings beyond the int range.
            case "digit":
                int digit = 0;
                if(int.TryParse ( data, out digit ) == false) {
                    return 3;
                }
                break;
            default:
                // Removes the slashes around the stored pattern, so "/^[a-z]+$/" is matched as
                // "^[a-z]+$".
                string reg = datatypeList[type].reg.Trim(new char[] {'/'});
                if (Regex.IsMatch ( data, reg ) == false) {
                    return 3;
                }
                break;
        }
        return 0;
    }

    // all request
    public Dictionary<string, object> VerifyRequestError ( string text, string domain ) {
        // Removes carriage returns and splits the reply into lines. When there are two or more
        // lines, they replace downloadData and downloadPublicKey. With a single line, the values
        // from the previous reply stay. Returns null if the first line does not decode to a
        // dictionary, or if error_code is missing or not "0". Otherwise it returns the decoded
        // dictionary.
        string[] lines = text.Replace("\r", string.Empty).Split('\n');
        if(lines.Length >= 2 ) {
            downloadData = lines[0];
            downloadPublicKey = lines[1];
        }
        var obj = EncryptUtility.DecodePayload ( lines[0] ) as Dictionary<string, object>;
        if ( obj == null ) {
            return null;
        }
        // is error
        if( obj.ContainsKey ( "error_code" ) == false || obj["error_code"].ToString() != "0" ) {
            // Clears earlier messages so that only this failure's message is shown. A reply that
            // fails to decode leaves the list as it was.
            errorLists = new List<string>();
            AddErrorMessage ( domain, obj.ContainsKey ( "error_code" ) ? obj["error_code"].ToString() : string.Empty );
            Debug.Log ( "Failed " + domain );
            return null;
        }
        // no error
        return obj;
    }

    /// <summary>
    /// Turns a failure code into a message from the input_form_1, input_form_2 or
    /// input_form_3_&lt;type&gt; template, with errorSup as the field label. Code 2 also passes min
    /// and max, for example "パスワード", 8, 32. Messages are appended, so the two checks in SignUp add
    /// up.
    /// </summary>
    public void VerifyInputDataType ( string data, string type, string errorSup = "" ) {
        int errorType = _VerifyInputDataType ( data, type );
        if ( errorType != 0 ) {
            if ( errorType == 1 ) {
                errorLists.Add ( string.Format( errorMessages["input_form_" + 1], errorSup ) );
            }
            if ( errorType == 2 ) {
                errorLists.Add ( string.Format( errorMessages["input_form_" + 2], errorSup, datatypeList[type].min, datatypeList[type].max ));
            }
            if ( errorType == 3 ) {
                errorLists.Add ( string.Format( errorMessages["input_form_" + 3 + "_" + type], errorSup ) );
            }
        }
    }
    /// <summary>
    /// Clears errors and validates both fields, and sends nothing if either check fails. The
    /// request goes to the sign-up endpoint and its reply goes to DidSignUp. The parameters are
    /// kept only for logging.
    /// </summary>
    public void SignUp ( string email, string password ) {
        this.email = email;
        this.password = password;
        errorLists = new List<string>();

        // data check
        VerifyInputDataType ( email, "email", "メールアドレス" );
        VerifyInputDataType ( password, "password", "パスワード" );
        if ( errorLists.Count > 0 ) {
            return;
        }

        // SendMessage
        WWWForm form = new WWWForm();
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add ( "email_id", string.Empty + email );
        param.Add ( "email_pw", string.Empty + password );
        string payload = EncryptUtility.EncodePayload ( param );
        form.AddField ( "data", payload );

        // add publicKey
        var publicKeyContents = new [] {
            payload,
            email.Substring(0, 4) + password.Substring(1, 2),
            string.Empty + gameTime/60,    // 分数にして、60秒以内？
            "SALT_PLACEHOLDER"
        };
        // public_key is SHA1 of MD5(payload) followed by the first four email characters, the two
        // password characters from index 1, gameTime/60 and the fixed string. Integer division
        // makes the minute part the same across one 60-second window, for example 125 and 170 both
        // give 2.
        var publicKey = EncryptUtility.EncryptSHA1 ( EncryptUtility.EncryptMD5 ( publicKeyContents[0] ) + publicKeyContents[1] + publicKeyContents[2] + publicKeyContents[3] );
        form.AddField ( "public_key", publicKey );

        RequestData request = new RequestData();
        request.www = new WWW ( URL_SIGNUP, form );
        request.action = DidSignUp;
        request.param = param;
        requestQueue.Add ( request );
    }
    
    /// <summary>
    /// Same validation and key as SignUp, but it posts to the login endpoint and DidLogin handles
    /// the reply.
    /// </summary>
    public void Login ( string email, string password ) {
        this.email = email;
        this.password = password;
        errorLists = new List<string>();

        // data check
        VerifyInputDataType ( email, "email", "メールアドレス" );
        VerifyInputDataType ( password, "password", "パスワード" );
        if ( errorLists.Count > 0 ) {
            return;
        }

        // post module
        WWWForm form = new WWWForm();
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add ( "email_id", string.Empty + email );
        param.Add ( "email_pw", string.Empty + password );
        string payload = EncryptUtility.EncodePayload ( param );
        form.AddField ( "data", payload );

        // add publicKey
        var publicKeyContents = new [] {
            payload,
            email.Substring(0, 4) + password.Substring(1, 2),
            string.Empty + gameTime/60,    // 分数にして、60秒以内？
            "SALT_PLACEHOLDER"
        };
        var publicKey = EncryptUtility.EncryptSHA1 ( EncryptUtility.EncryptMD5 ( publicKeyContents[0] ) + publicKeyContents[1] + publicKeyContents[2] + publicKeyContents[3] );
        form.AddField ( "public_key", publicKey );

        RequestData request = new RequestData();
        request.www = new WWW ( URL_LOGIN, form );
        request.action = DidLogin;
        request.param = param;
        requestQueue.Add ( request );
    }
    /// <summary>
    /// Needs commonUID to be set. If the game login already succeeded, it only hides the canvas.
    /// </summary>
    public void GameLogin () 
    {
        if( commonUID == string.Empty ) {
            Debug.LogError ( "First Get CommonUID" );
            return;
        }
        if ( logined == true ) {
            CommonUID_CANVAS.SetActive( false );
            Debug.LogError ( "Already Login" );
            return;
        }
        RequestData request = new RequestData();

        // post module
        WWWForm form = new WWWForm();
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add ( "uid", string.Empty + commonUID );
        param.Add ( "service_id", string.Empty + serviceID );
        string payload = EncryptUtility.EncodePayload ( param );
        form.AddField ( "data", payload );

        // add publicKey
        var publicKeyContents = new [] {
            payload,
            commonUID.Substring(2, 4) + serviceID,
            string.Empty + gameTime/60,    // 分数にして、60秒以内？
            "SALT_PLACEHOLDER"
        };
        var publicKey = EncryptUtility.EncryptSHA1 ( EncryptUtility.EncryptMD5 ( publicKeyContents[0] ) + publicKeyContents[1] + publicKeyContents[2] + publicKeyContents[3] );
        form.AddField ( "public_key", publicKey );

        // send message
        request.www = new WWW ( URL_GAME_LOGIN, form );
        request.action = DidGameLogin;
        request.param = param;
        requestQueue.Add ( request );
    }

    /// <summary>
    /// 報酬のリクエストを送る
    /// </summary>
    /// <param name="rewardID">報酬ID</param>
    /// <param name="reason">該当セッション</param>
    /// <param name="inputChip">カウンターに入力したチップ数</param>
    public void AddReward ( int rewardID, string reason = "", int inputChip = 0, Action<string> didRewardAdd = null )
    {
        if( commonUID == string.Empty ) {
            if ( inputChip != 0 ) {
                ServerManager.instance.ChipAPI ( "common", inputChip, (res) => {
                    if(didRewardAdd != null) {
                        didRewardAdd ( string.Empty );
                    }
                });
            }
            Debug.LogError ( "First Get CommonUID" );
            return;
        }
        RequestData request = new RequestData();

        // post module
        WWWForm form = new WWWForm();
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add ( "uid", string.Empty + commonUID );
        param.Add ( "service_id", string.Empty + serviceID );
        param.Add ( "reward_id", string.Empty + rewardID );
        param.Add ( "reason", string.Empty + reason );
        param.Add ( "input_chip", string.Empty + inputChip );
        string payload = EncryptUtility.EncodePayload ( param );
        form.AddField ( "data", payload );

        // add publicKey
        var publicKeyContents = new [] {
            payload,
            commonUID.Substring(2, 4) + serviceID + (rewardID/3) + reason + (Math.Abs(inputChip) / 8),
            string.Empty + gameTime/60,    // 分数にして、60秒以内？
            "SALT_PLACEHOLDER"
        };
        var publicKey = EncryptUtility.EncryptSHA1 ( EncryptUtility.EncryptMD5 ( publicKeyContents[0] ) + publicKeyContents[1] + publicKeyContents[2] + publicKeyContents[3] );
        form.AddField ( "public_key", publicKey );

        // send message
        request.www = new WWW ( URL_REWARD_ADD, form );
        // A callback passed in replaces DidRewardAdd, so VerifyReward is then not chained
        // automatically.
        if(didRewardAdd == null) {
            request.action = DidRewardAdd;
        } else {
            request.action = didRewardAdd;    // 置き換え
        }
        request.param = param;
        requestQueue.Add ( request );
    }

    /// <summary>
    /// Uses the same parameters and key fragment as GameLogin. DidRewardVerify handles the reply.
    /// </summary>
    public void VerifyReward ()
    {
        if( commonUID == string.Empty ) {
            Debug.LogError ( "First Get CommonUID" );
            return;
        }
        RequestData request = new RequestData();

        // post module
        WWWForm form = new WWWForm();
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add ( "uid", string.Empty + commonUID );
        param.Add ( "service_id", string.Empty + serviceID );
        string payload = EncryptUtility.EncodePayload ( param );
        form.AddField ( "data", payload );

        // add publicKey
        var publicKeyContents = new [] {
            payload,
            commonUID.Substring(2, 4) + serviceID,
            string.Empty + gameTime/60,    // 分数にして、60秒以内？
            "SALT_PLACEHOLDER"
        };
        var publicKey = EncryptUtility.EncryptSHA1 ( EncryptUtility.EncryptMD5 ( publicKeyContents[0] ) + publicKeyContents[1] + publicKeyContents[2] + publicKeyContents[3] );
        form.AddField ( "public_key", publicKey );

        // send message
        request.www = new WWW ( URL_REWARD_VERIFY, form );
        request.action = DidRewardVerify;
        request.param = param;
        requestQueue.Add ( request );
    }
    #endregion

    #region ResultFunctions : Request result

    /// <summary>
    /// Stores the uid from the reply before checking the hash. It then rebuilds the hash from the
    /// raw first line, the uid fragment, the current minute and the fixed string. If it differs
    /// from the reply's second line, GameLogin is skipped but commonUID stays set.
    /// </summary>
    private void DidLogin ( string text )
    {
        var obj = VerifyRequestError ( text, "login" );
        if ( obj == null ) {
            return;
        }
        commonUID = obj["uid"].ToString();
        var publicKeyContents = new [] {
            downloadData,
            commonUID.Substring(2, 4),
            string.Empty + gameTime/60,    // 分数にして、60秒以内？
            "SALT_PLACEHOLDER"
        };
        var publicKey = EncryptUtility.EncryptSHA1 ( EncryptUtility.EncryptMD5 ( publicKeyContents[0] ) + publicKeyContents[1] + publicKeyContents[2] + publicKeyContents[3] );
        if ( downloadPublicKey != publicKey ) {
            return;
        }
        GameLogin ();
    }

    /// <summary>
    /// Same handling as DidLogin, for sign-up replies.
    /// </summary>
    private void DidSignUp ( string text )
    {
        var obj = VerifyRequestError ( text, "signup" );
        if ( obj == null ) {
            return;
        }
        commonUID = obj["uid"].ToString();
        var publicKeyContents = new [] {
            downloadData,
            commonUID.Substring(2, 4),
            string.Empty + gameTime/60,    // 分数にして、60秒以内？
            "SALT_PLACEHOLDER"
        };
        var publicKey = EncryptUtility.EncryptSHA1 ( EncryptUtility.EncryptMD5 ( publicKeyContents[0] ) + publicKeyContents[1] + publicKeyContents[2] + publicKeyContents[3] );
        if ( downloadPublicKey != publicKey ) {
            return;
        }
        GameLogin ();
    }

    private void DidGameLogin ( string text )
    {
        var obj = VerifyRequestError ( text, "gamelogin" );
        if ( obj == null ) {
            return;
        }

        // "first" adds reward 1 and "already" adds reward 2. Any other status only verifies.
        // logined is set and the canvas hidden in all three cases.
        var status = obj["status"].ToString();
        if ( status == "first" ) {
            AddReward ( 1 );
        } else if ( status == "already" ) {
            AddReward ( 2 );
        } else {
            VerifyReward ();
        }
        logined = true;
        CommonUID_CANVAS.SetActive( false );
    }

    /// <summary>
    /// The result is ignored apart from any error message it records. VerifyReward runs even after
    /// a failed add, so pending rewards are still fetched.
    /// </summary>
    private void DidRewardAdd ( string text )
    {
        var obj = VerifyRequestError ( text, "reward_add" );
        VerifyReward ();
    }

    private void DidRewardVerify ( string text )
    {
        var obj = VerifyRequestError ( text, "reward_verify" );
        if ( obj == null ) {
            return;
        }
        // A reply missing either reward or chip stops here, and nothing is acknowledged.
        if ( obj.ContainsKey ( "reward" ) == false || obj.ContainsKey ( "chip" ) == false ) {
            return;
        }
        int donateChip = 0;
        int.TryParse ( obj["chip"].ToString(), out donateChip );
        // chip is 0 when it can't be parsed. The key fragment is |chip|/7, so a chip of 15 gives
        // "2".
        var publicKeyContents = new [] {
            downloadData,
            string.Empty + (Math.Abs(donateChip) / 7),
            string.Empty + gameTime/60,    // 分数にして、60秒以内？
            "SALT_PLACEHOLDER"
        };

        var publicKey = EncryptUtility.EncryptSHA1 ( EncryptUtility.EncryptMD5 ( publicKeyContents[0] ) + publicKeyContents[1] + publicKeyContents[2] + publicKeyContents[3] );
        if ( downloadPublicKey != publicKey ) {
            return;
        }
        if(donateChip != 0) {
            // Chips go to ChipAPI only after the hash matches. The empty callback ignores its
            // answer.
            ServerManager.instance.ChipAPI ( "common", donateChip, (response) => {
            });
        }
        // give rewards
        var rewardList = obj["reward"] as List <object>;
        if ( rewardList == null ) {
            return;
        }
        List<string> receivedIDs = new List<string>();
        var req_elements = new string[] {"data_id", "data_app_received_date", "data_reward", "data_status"};
        foreach ( Dictionary<string, object> item in rewardList ) {
            // Items missing any of the four keys are skipped, with no RewardAction call and no
            // acknowledgement. Null values reach RewardAction as empty strings.
            bool isUnset = false;
            for ( int i = 0; i < req_elements.Length; i++ ) {
                if(item.ContainsKey ( req_elements[i] ) == false) {
                    isUnset = true;
                    break;
                }
            }
            if( isUnset ) {
                continue;
            }
            if(RewardAction != null) {
                RewardAction ( item["data_reward"] == null ? string.Empty : item["data_reward"].ToString(), item["data_status"] == null ? string.Empty : item["data_status"].ToString(), item["data_app_received_date"] == null ? string.Empty : item["data_app_received_date"].ToString() );
            }
            receivedIDs.Add ( item["data_id"].ToString() );
        }
        RequestData request = new RequestData();
        WWWForm form = new WWWForm();
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add ( "uid", string.Empty + commonUID );
        param.Add ( "service_id", string.Empty + serviceID );
        // Replacing ",]" with "]" removes a trailing comma before the closing bracket of the id
        // list.
        param.Add ( "data_ids", NumberUtility.FromValues ( receivedIDs.ToArray() ).Replace(",]", "]") );
        form.AddField ( "data", EncryptUtility.EncodePayload ( param ) );
        request.www = new WWW ( URL_REWARD_RECEIVED, form );
        // The acknowledgement has no public_key and no action, so its reply is only logged. It is
        // sent even when no item qualified.
        request.action = null;
        request.param = param;
        requestQueue.Add ( request );
    }

    #endregion

    /// <summary>
    /// min and max bound the input length inclusively. reg may be wrapped in slashes, which are
    /// trimmed before use.
    /// </summary>
    public struct DataType {
        public int min, max;
        public string reg;
    }
    /// <summary>
    /// Stored by value in requestQueue. action runs with the reply text only on success (null means
    /// log only). param is used only for the log output.
    /// </summary>
    public struct RequestData {
        public WWW www;
        public Action<string> action;
        public Dictionary<string, string> param;
    }
}
