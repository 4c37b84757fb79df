/*
 * Implements the client side of the game's HTTP protocol. Each public request method builds a
 * WWWForm that carries the session token, posts it with UniRx's ObservableWWW to a path under
 * ServerBaseUrl, and stamps the send time. The matching On... handler parses the JSON reply off
 * the calling context, then on Unity's main thread copies the values into GameManger, UIManager
 * and the other managers. UserInit has to succeed first, because its handler stores the session
 * token that every later request sends, and then it requests the ranking list. In every handler
 * the integer "status" picks the branch, status 0 is the branch that copies reply data, and
 * transport failures go to OnError.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniRx;
using SimpleJSON;
using XHFrameWork;

namespace Beltera
{
    /// <summary>
    /// Holds the only state shared between requests, the session token and the time of the last
    /// send, and offers one method per server action. Every request method returns as soon as the
    /// post is started. Results arrive later through the private handlers, so a caller can never
    /// read a result straight after calling.
    /// </summary>
    public class NetManager : Singleton<NetManager>
    {
        #region Members

        /// <summary>
        /// Sent as the "version" form field by UserInit and nowhere else.
        /// </summary>
        public const int CLIENT_VERSION = 1;

        /// <summary>
        /// Map tile base address. OnUserInit overwrites it with the reply's "map_url", so the value
        /// set here only holds until a login succeeds.
        /// </summary>
        public string MapBaseUrl = "https://tile.mapzen.com/mapzen/vector/v1/";
        /// <summary>
        /// Prefix for every request path, as in ServerBaseUrl + "user/init". Paths are appended
        /// without a separator, so the value must end with a slash.
        /// </summary>
        public string ServerBaseUrl = "https://server.example/";

        /// <summary>
        /// Session token taken from a successful UserInit reply. It stays null until then and is
        /// sent as the "session" form field of every request except UserInit.
        /// </summary>
        private string _session = null;
        /// <summary>
        /// Time the most recent request was started, not answered. IsSessionRetired measures the
        /// session's age from it.
        /// </summary>
        private DateTime _lastSendTime;
        #endregion

        #region CONSTRUCTION

        public NetManager()
        {
            // Starting the clock here does not make a new instance usable, because
            // IsSessionRetired still reports true while _session is null.
            _lastSendTime = DateTime.Now;
        }

        /// <summary>
        /// Returns true when there is no session yet, or when the last request started more than
        /// 7200 seconds (two hours) ago. Example: a request sent 7,201 seconds ago gives true, and
        /// one sent exactly 7,200 seconds ago gives false, since the test is strictly greater than.
        /// The method only reports and never clears _session, so a caller that sees true has to
        /// call UserInit itself.
        /// </summary>
        public bool IsSessionRetired()
        {
            // The null test comes first, so the time difference is only computed for an existing
            // session.
            if ((this._session == null) || (DateTime.Now - this._lastSendTime).TotalSeconds > 7200)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called by every request method except RequestRankingList, right after its post is
        /// started. The age therefore counts from sending, even when the request later fails.
        /// </summary>
        private void UpdateSentTime()
        {
            this._lastSendTime = DateTime.Now;
        }

        #endregion


        /// <summary>
        /// Logs in with this device's identity, locale and position. OnUserInit stores the session
        /// from the reply. Latitude and longitude default to 1000, and whatever value they hold is
        /// sent unchanged.
        /// </summary>
        public void UserInit(float latitude = 1000, float longtitude = 1000, float altitude = 0)
        {
            WWWForm form = new WWWForm();
            // Unity's per-device identifier is what ties the device to its account on the server
            // side of this exchange.
            form.AddField("deviceid", SystemInfo.deviceUniqueIdentifier);
            // The platform field is fixed to "ANDROID" here, whatever OS string follows in the
            // "os" field.
            string platform = "ANDROID";
            form.AddField("platform", platform);
            form.AddField("os", SystemInfo.operatingSystem);
            // SystemLanguage.ToString() sends the enum member's name, for example "English", not
            // an ISO code.
            form.AddField("language", Application.systemLanguage.ToString());
            form.AddField("version", CLIENT_VERSION.ToString());
            // Written with a decimal point whatever the device's regional setting.
            form.AddField("lat", latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
            form.AddField("lon", longtitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
            form.AddField("alt", altitude.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // The login path is the only one in this class that both goes without a session field
            // and reports failure to GameManger.
            string url = ServerBaseUrl + "user/init";
            // The post runs asynchronously. This method returns before any reply, and a successful
            // reply goes to OnUserInit as raw text.
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnUserInit(text);
                },
                ex =>
                {
                    // Observable.Start with a throwaway value 0, followed by ObserveOnMainThread,
                    // delivers GameManger's failure call on Unity's main thread, the same thread
                    // the success path uses for OnUserInit(true).
                    Observable.Start(() => 0).ObserveOnMainThread().Subscribe(data => GameManger.Instance.OnUserInit(false));
             
                    // After the failure notice, OnError logs and shows the same generic network
                    // warning as every other request.
                    OnError(url, ex);
                }
            );

            // Stamped whether or not the login later succeeds.
            UpdateSentTime();
        }

        /// <summary>
        /// Wraps a single tile in a list so both overloads share one request builder.
        /// </summary>
        public void MapTiles(Vector2 tile)
        {
            List<Vector2> tiles = new List<Vector2>();
            tiles.Add(tile);
            MapTiles(tiles);
        }

        /// <summary>
        /// Asks the server for the content of the given tiles. OnMapTiles routes the reply's
        /// entries into GameManger's map stores.
        /// </summary>
        public void MapTiles(List<Vector2> tiles)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", this._session);
            // The JSON is assembled by hand as { "tiledata": ["x_y", ...]}. Example: tiles (3,7)
            // and (4.9,-2) give { "tiledata": ["3_7","4_-2"]}, because the int cast drops the
            // fraction toward zero. An empty list gives { "tiledata": []}.
            string data = "{ \"tiledata\": [";
            for (int i = 0; i < tiles.Count; i++)
            {
                string tile = string.Format("\"{0}_{1}\"", (int)tiles[i].x, (int)tiles[i].y);
                data += tile;
                // A comma follows every entry except the last, so the array never ends with a
                // trailing comma.
                if (i < (tiles.Count - 1))
                {
                    data += ",";
                }
            }
            data += "]}";

            // The JSON travels as the text of one form field, alongside the session field, not as
            // a request body.
            form.AddField("data", data);

            string url = ServerBaseUrl + "map/tiles";
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnMapTiles(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }


        /// <summary>
        /// Posts a box hit to user/box/{boxid}/{picks} and sends blockList as comma-joined ids in
        /// the "boxes" field. Example: boxid 12, picks 2 and blockList [2,5,9] post to
        /// user/box/12/2 with boxes "2,5,9". An empty list sends an empty string, and blockList
        /// must not be null because its Count is read before anything is posted.
        /// </summary>
        public void HitBox(int boxid, int picks, List<int> blockList)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", this._session);
            string list = string.Empty;
            for (int i = 0; i < blockList.Count; ++i)
            {
                list += blockList[i].ToString();

                if (i < blockList.Count - 1)
                {
                    list += ",";
                }
            }

            form.AddField("boxes", list);

            // The ints are turned into text by string concatenation, so negative values appear
            // with a minus sign in the path.
            string url = ServerBaseUrl + "user/box/" + boxid + "/" + picks;
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnHitBox(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// The ad box id goes in the path. OnHitAdBox later shows how many picks the reply added.
        /// </summary>
        public void HitAdBox(int boxid)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", this._session);

            string url = ServerBaseUrl + "user/adbox/" + boxid;
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnHitAdBox(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Sends nothing but the session. OnHitAdUI announces the gold gained by comparing totals.
        /// </summary>
        public void HitAdUI()
        {
            WWWForm form = new WWWForm();
            form.AddField("session", this._session);

            string url = ServerBaseUrl + "user/adui";
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnHitAdUI(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// The model index goes in the path. ThePlayer.model keeps its old value until
        /// OnChangeModel sees status 0.
        /// </summary>
        public void ChangeModel(int index)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", this._session);

            string url = ServerBaseUrl + "user/model/" + index.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnChangeModel(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Unlike most calls, the new name travels in a form field rather than the path.
        /// OnChangeName copies the reply's "name", so the client keeps the server's copy of the
        /// name.
        /// </summary>
        public void ChangeName(string name)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", this._session);
            form.AddField("name",name);

            string url = ServerBaseUrl + "user/name2";
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnChangeName(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }


        /// <summary>
        /// Path is store/buy/{product}/{count}. Example: product "x" and count 3 give
        /// store/buy/x/3. The product string is concatenated as it is.
        /// </summary>
        public void Store(string product, int count)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);
            
            string url = ServerBaseUrl + "store/buy/" + product + "/" + count.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnStore(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Sends only the session. OnFlyshoe stores the returned shoes total and then calls
        /// GameManger.OnStartFlyShoe.
        /// </summary>
        public void Flyshoe()
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "user/flyshoe";
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnFlyshoe(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Reports a catch attempt as map/catch/{id}/{1 or 0}/{balls}/{candy}. Example: id 42,
        /// success true, 3 balls and 1 candy give map/catch/42/1/3/1.
        /// </summary>
        public void CatchMonster(int id, bool success, int balls, int candy)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);
        
            // The ternary supplies its own trailing slash, so the balls count follows it directly.
            string url = ServerBaseUrl + "map/catch/" + id.ToString() + "/" + (success ? "1/" : "0/")
                + balls.ToString() + "/" + candy.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnCatchMonster(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Requests an opponent. OnFightUI handles the reply and always ends by calling
        /// GameManger.OnRequestNpcRecive.
        /// </summary>
        public void FightUI()
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "fight/fight";
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnFightUI(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// The three ids fill the path user/mon/{mon1}/{mon2}/{mon3}. Example: 4, 9 and 12 give
        /// user/mon/4/9/12.
        /// </summary>
        public void ChangeMonsters(int mon1, int mon2, int mon3)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + string.Format("user/mon/{0}/{1}/{2}", mon1, mon2, mon3);
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnChangeMonsters(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Path is fight/fightnpc/{id}. OnFightNPC copies the totals and passes a FightResult to
        /// GameManger.
        /// </summary>
        public void FightNPC(int id)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "fight/fightnpc/" + id.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnFightNPC(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Path is fight/flee/{npcid}. On status 0 only the cups total changes.
        /// </summary>
        public void Flee(int npcid)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "fight/flee/" + npcid.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnFlee(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Path is map/monexp/{monid}. OnMonsterLevelup rewrites the monster only when it is
        /// already in UserMonsters.
        /// </summary>
        public void MonsterLevelup(int monid)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "map/monexp/" + monid.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnMonsterLevelup(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }          

        /// <summary>
        /// Path is map/dissmiss/{monid}. On success the handler stores the new expbooks count and
        /// drops the monster from UserMonsters.
        /// </summary>
        public void MonsterSetFree(int monid)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "map/dissmiss/" + monid.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnMonseterSetFree(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }
        /// <summary>
        /// On status 0 removes the monster named by the reply's "monid", not by the argument that
        /// was sent. The ContainsKey check turns an id the client does not hold into a no-op, while
        /// expbooks is still stored.
        /// </summary>
        void OnMonseterSetFree(string text)
        {
            try
            {
                // Every handler uses this pattern. Observable.Start parses the text on UniRx's
                // asynchronous scheduler, and ObserveOnMainThread runs the subscriber, with its
                // switch, on Unity's main thread, where GameManger and UIManager state is touched.
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    // Statuses other than 0 reach empty cases or no case at all, and leave every
                    // value as it was.
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            Beltera.GameManger.Instance.ThePlayer.expbooks = data["expbooks"].AsInt;

                            int monid = data["monid"].AsInt;
                            if (Beltera.GameManger.Instance.UserMonsters.ContainsKey(monid))
                            {
                                Beltera.GameManger.Instance.UserMonsters.Remove(monid);
                            }
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }   

        /// <summary>
        /// Path is map/lure/{tilex}/{tiley}. The reply's monster list is handed to DDManager in one
        /// call.
        /// </summary>
        public void Lure(int tilex, int tiley)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "map/lure/" + tilex.ToString() + "/" + tiley.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnLure(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Sends the product id as a form field to appstore/buy. OnBuy takes only the new gold
        /// total from the reply.
        /// </summary>
        public void Buy(string product)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);
            form.AddField("product", product);

            string url = ServerBaseUrl + "appstore/buy";
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnBuy(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// OnFetchGiftbox compares the reply's item totals with the player's current ones to build
        /// the gift it shows.
        /// </summary>
        public void FetchGiftbox()
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "user/giftbox";
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnFetchGiftbox(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Path is task/mon/{index}. The reply fills the three TaskMonsters slots.
        /// </summary>
        public void FetchTask(int index)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "task/mon/" + index.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnFetchTask(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        /// <summary>
        /// Path is task/fight/{index}. OnFightTask turns the reply into a FightResult.
        /// </summary>
        public void FightTask(int index)
        {
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            string url = ServerBaseUrl + "task/fight/" + index.ToString();
            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnFightTask(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );

            UpdateSentTime();
        }

        #region callback

        /// <summary>
        /// On status 0 copies gold, balls, candy and task as new totals, then builds a FightResult
        /// from "winner" and the "turns" array. It hands the result to GameManger before flagging
        /// the UI for a refresh.
        /// </summary>
        void OnFightTask(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int winner = data["winner"].AsInt;
                            int gold = data["gold"].AsInt;
                            int task = data["task"].AsInt;
                            int balls = data["balls"].AsInt;
                            int candy = data["candy"].AsInt;

                            GameManger.Instance.ThePlayer.gold = gold;
                            GameManger.Instance.ThePlayer.balls = balls;
                            GameManger.Instance.ThePlayer.candy = candy;
                            GameManger.Instance.ThePlayer.task = task;

                            // Turns are kept in the order the reply lists them.
                            List<FightTurn> turns = new List<FightTurn>();
                            JSONArray turnArray = data["turns"].AsArray;
                            // The null check lets a reply without a usable "turns" array still
                            // produce a result with zero turns instead of failing inside the
                            // subscriber.
                            if (turnArray != null)
                            {
                                foreach (JSONNode node in turnArray)
                                {
                                    // FightTurn is a struct, since its fields can be assigned on
                                    // an unassigned local. Add therefore stores a copy, and
                                    // reusing the local on each pass cannot change earlier
                                    // entries.
                                    FightTurn turn;
                                    turn.winner = node["winner"].AsInt;
                                    turn.id = node["id"].AsInt;
                                    turn.remain_life = node["remain_life"].AsInt;
                                    turns.Add(turn);
                                }
                            }

                            FightResult result = new FightResult();
                            // A winner value of 0 counts as a win, and every other value as a
                            // loss. No prize fields are set here, unlike in OnFightNPC.
                            result.isWin = winner == 0;
                            result.turns = turns;

                            // GameManger receives the result after the player totals above are
                            // already written.
                            GameManger.Instance.OnUserFightRecive(result);
                            UIManager.Instance.UpdateUserInfo = true;

                    
                            break;

                        case 3:
                            break;

                        case 4:
                            break;

                        case 5:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }

        /// <summary>
        /// On status 0 fills GameManger.TaskMonsters slots 0, 1 and 2 from the reply's "mon1",
        /// "mon2" and "mon3" nodes, then signals GameManger with 0.
        /// </summary>
        void OnFetchTask(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            // The three-slot array is created once and then reused, so later
                            // replies overwrite the same slots in place.
                            if (GameManger.Instance.TaskMonsters == null)
                            {
                                GameManger.Instance.TaskMonsters = new Monster[3];
                            }
                            int task = data["task"].AsInt;

                            //3 monsters
                            JSONNode monNode = data["mon1"];                         
                            // The reply key "monid" maps to mid, and "id" maps to id. The same
                            // mapping is used by every monster reader in this class.
                            Monster monster1 = new Monster { 
                                id = monNode["id"].AsInt,
                                mid = monNode["monid"].AsInt,
                                name =monNode["name"].Value,
                                chance =monNode["chance"].AsInt,
                                height =monNode["height"].AsFloat,
                                weight =monNode["weight"].AsFloat,
                                rarity =monNode["rarity"].AsInt,
                                life =monNode["life"].AsFloat,
                                attack =monNode["attack"].AsFloat,
                                skill_hurt =monNode["skill_hurt"].AsFloat,
                                skill_times =monNode["skill_times"].AsInt,
                                catch_rate =monNode["catch_rate"].AsInt,
                                run_rate =monNode["run_rate"].AsInt,
                                exp =monNode["exp"].AsInt,
                                level  =monNode["level"].AsInt,
                                ch =monNode["ch"].AsInt
                            };
                            GameManger.Instance.TaskMonsters[0] = monster1;

                            monNode = data["mon2"];
                            Monster monster2 = new Monster
                            {
                                id = monNode["id"].AsInt,
                                mid = monNode["monid"].AsInt,
                                name = monNode["name"].Value,
                                chance = monNode["chance"].AsInt,
                                height = monNode["height"].AsFloat,
                                weight = monNode["weight"].AsFloat,
                                rarity = monNode["rarity"].AsInt,
                                life = monNode["life"].AsFloat,
                                attack = monNode["attack"].AsFloat,
                                skill_hurt = monNode["skill_hurt"].AsFloat,
                                skill_times = monNode["skill_times"].AsInt,
                                catch_rate = monNode["catch_rate"].AsInt,
                                run_rate = monNode["run_rate"].AsInt,
                                exp = monNode["exp"].AsInt,
                                level = monNode["level"].AsInt,
                                ch = monNode["ch"].AsInt
                            };
                            GameManger.Instance.TaskMonsters[1] = monster2;

                            monNode = data["mon3"];
                            Monster monster3 = new Monster
                            {
                                id = monNode["id"].AsInt,
                                mid = monNode["monid"].AsInt,
                                name = monNode["name"].Value,
                                chance = monNode["chance"].AsInt,
                                height = monNode["height"].AsFloat,
                                weight = monNode["weight"].AsFloat,
                                rarity = monNode["rarity"].AsInt,
                                life = monNode["life"].AsFloat,
                                attack = monNode["attack"].AsFloat,
                                skill_hurt = monNode["skill_hurt"].AsFloat,
                                skill_times = monNode["skill_times"].AsInt,
                                catch_rate = monNode["catch_rate"].AsInt,
                                run_rate = monNode["run_rate"].AsInt,
                                exp = monNode["exp"].AsInt,
                                level = monNode["level"].AsInt,
                                ch = monNode["ch"].AsInt
                            };
                            GameManger.Instance.TaskMonsters[2] = monster3;

                            //fetch mon done
                            GameManger.Instance.OnUserTaskFightReive(0) ;
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnFetchTask error:" + text);
            }
        }   

        /// <summary>
        /// Reads the gift box timers and the new item totals. When "nogift" is 0 it also shows the
        /// gift, refreshes the UI and shows an ad.
        /// </summary>
        void OnFetchGiftbox(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            // The timers are stored whether or not a gift was given.
                            GameManger.Instance.GiftboxDue = data["giftbox_due"].AsInt;
                            GameManger.Instance.GiftboxTime = data["giftbox_time"].AsInt;

                            int nogift = data["nogift"].AsInt;

                            int balls = data["balls"].AsInt;
                            int candy = data["candy"].AsInt;
                            int bait = data["bait"].AsInt;
                            int shoes = data["shoes"].AsInt;
                            // All four counts become deltas, so GiftPerHour gets the lures given on
                            // a first gift (balls, candy and bait only) and the boots given
                            // otherwise. Example: 10 balls held and "balls":15 received gives a
                            // gift of 5 balls.
                            balls -= GameManger.Instance.ThePlayer.balls;
                            candy -= GameManger.Instance.ThePlayer.candy;
                            bait -= GameManger.Instance.ThePlayer.bait;
                            shoes -= GameManger.Instance.ThePlayer.shoes;

                            // Totals are overwritten only after the deltas above have been taken.
                            // Swapping the two steps would make every delta 0.
                            GameManger.Instance.ThePlayer.balls = data["balls"].AsInt;
                            GameManger.Instance.ThePlayer.candy = data["candy"].AsInt;
                            GameManger.Instance.ThePlayer.bait = data["bait"].AsInt;
                            GameManger.Instance.ThePlayer.shoes = data["shoes"].AsInt;

                            // nogift equal to 0 is the only case that opens GiftUI. Any other
                            // value updates the totals silently, without even setting
                            // UpdateUserInfo.
                            if (nogift == 0)
                            {
                                GiftPerHour gift = new GiftPerHour(balls, candy, bait, shoes);

                                UIManager.Instance.UpdateUserInfo = true;

                                GameManger.Instance.OnUserGiftRecived();

                                // GiftUI receives the GiftPerHour as its argument, after the
                                // player's totals and GameManger's own notification are already
                                // updated.
                                UIManager.Instance.OpenUI(EnumUIType.GiftUI, gift);

                                // The ad is requested last, after the gift window has been asked
                                // to open.
                                AdManager.Instance.ShowAdmob();
                            }
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnBuyios error:" + text);
            }
        }

        /// <summary>
        /// On status 0 replaces the gold total and plays the coin sound. Other statuses do nothing.
        /// </summary>
        void OnBuy(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            GameManger.Instance.ThePlayer.gold = data["gold"].AsInt;
                            UIManager.Instance.UpdateUserInfo = true;

                            // The sound path is a resource path passed straight to AudioManager.
                            AudioManager.Main.PlayNewSound("Audio/coin");
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnBuyios error:" + text);
            }
        }

        /// <summary>
        /// On status 0 stores the new bait total, turns every entry of "monsters" into a Monster
        /// and passes the whole list to DDManager.AutoGenMonsters.
        /// </summary>
        void OnLure(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            GameManger.Instance.ThePlayer.bait = data["bait"].AsInt;

                            // array is used without a null check, so this branch needs a
                            // "monsters" array in the reply. An empty array still reaches
                            // AutoGenMonsters, as an empty list.
                            JSONArray array = data["monsters"].AsArray;
                            List<Monster> monsters = new List<Monster>();
                            for (int i = 0; i < array.Count; i++)
                            {
                                JSONNode node = array[i];
                                Monster m = new Monster
                                {
                                    id = node["id"].AsInt,
                                    mid = node["monid"].AsInt,
                                    name = node["name"].Value,
                                    chance = node["chance"].AsInt,
                                    height = node["height"].AsFloat,
                                    weight = node["weight"].AsFloat,
                                    rarity = node["rarity"].AsInt,
                                    life = node["life"].AsFloat,
                                    attack = node["attack"].AsFloat,
                                    skill_hurt = node["skill_hurt"].AsFloat,
                                    skill_times = node["skill_times"].AsInt,
                                    catch_rate = node["catch_rate"].AsInt,
                                    run_rate = node["run_rate"].AsInt,
                                    exp = node["exp"].AsInt,
                                    level = node["level"].AsInt,
                                    ch = node["ch"].AsInt
                                };
                                monsters.Add(m); 
                            }
                            // DDManager is reached through the XHFrameWork DDOLSingleton accessor,
                            // and it gets the list before the UI refresh flag is set.
                            XHFrameWork.DDOLSingleton<DDManager>.Instance.AutoGenMonsters(monsters);

                            UIManager.Instance.UpdateUserInfo = true;
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }   

        /// <summary>
        /// On status 0 stores expbooks, then writes every field of the reply's "monster" node over
        /// the monster already held under that id.
        /// </summary>
        void OnMonsterLevelup(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            Beltera.GameManger.Instance.ThePlayer.expbooks = data["expbooks"].AsInt;

                            JSONNode node = data["monster"];
                            int id = node["id"].AsInt;
                            // An unknown id returns from the subscriber early. expbooks has
                            // already been stored at that point, but UpdateUserInfo is never set.
                            if (!Beltera.GameManger.Instance.UserMonsters.ContainsKey(id))
                            {
                                return;
                            }

                            // The stored entry is fetched by the id read just above, so the id
                            // assignment that follows writes back the same value.
                            Monster monster = Beltera.GameManger.Instance.UserMonsters[id];
                            monster.id = node["id"].AsInt;
                            monster.mid = node["monid"].AsInt;
                            monster.name = node["name"].Value;
                            monster.chance = node["chance"].AsInt;
                            monster.height = node["height"].AsFloat;
                            monster.weight = node["weight"].AsFloat;
                            monster.rarity = node["rarity"].AsInt;
                            monster.life = node["life"].AsFloat;
                            monster.attack = node["attack"].AsFloat;
                            monster.skill_hurt = node["skill_hurt"].AsFloat;
                            monster.skill_times = node["skill_times"].AsInt;
                            monster.catch_rate = node["catch_rate"].AsInt;
                            monster.run_rate = node["run_rate"].AsInt;
                            monster.exp = node["exp"].AsInt;
                            monster.level = node["level"].AsInt;
                            monster.ch = node["ch"].AsInt;

                            UIManager.Instance.UpdateUserInfo = true;
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }        

        /// <summary>
        /// Only the cups total changes when a flee succeeds.
        /// </summary>
        void OnFlee(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            Beltera.GameManger.Instance.ThePlayer.cups = data["cups"].AsInt;

                            UIManager.Instance.UpdateUserInfo = true;
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }      


        /// <summary>
        /// On status 0 copies exp, cups and expbooks as new totals, sets a new level when one is
        /// sent, and builds a FightResult with the prize amounts and the turns.
        /// </summary>
        void OnFightNPC(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int winner = data["winner"].AsInt;
                            int exp = data["exp"].AsInt;
                            int cups = data["cups"].AsInt;
                            int expbooks = data["expbooks"].AsInt;

                            Beltera.GameManger.Instance.ThePlayer.exp = exp;
                            Beltera.GameManger.Instance.ThePlayer.cups = cups;
                            GameManger.Instance.ThePlayer.expbooks = expbooks;

                            // SimpleJSON returns a placeholder for an absent key that compares
                            // equal to null, so this checks whether "newlevel" was sent at all.
                            // Without the check, a missing key would set the level to 0.
                            if (data["newlevel"] != null)
                            {
                                int newlevel = data["newlevel"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.level = newlevel;
                            }

                            // The prize_* values go only into the FightResult. The player totals
                            // come from exp, cups and expbooks above.
                            int prize_exp = data["prize_exp"].AsInt;
                            int prize_cups = data["prize_cups"].AsInt;
                            int prize_expbooks = data["prize_expbooks"].AsInt;

                            List<FightTurn> turns = new List<FightTurn>();
                            JSONArray turnArray = data["turns"].AsArray;
                            if (turnArray != null)
                            {
                                foreach (JSONNode node in turnArray)
                                {
                                    FightTurn turn;
                                    turn.winner = node["winner"].AsInt;
                                    turn.id = node["id"].AsInt;
                                    turn.remain_life = node["remain_life"].AsInt;
                                    turns.Add(turn);
                                }
                            }

                            FightResult result = new FightResult();
                            // The same winner rule as in OnFightTask applies: 0 means the player
                            // won.
                            result.isWin = winner == 0;
                            result.prize_exp = prize_exp;
                            result.prize_cups = prize_cups;
                            result.prize_expbooks = prize_expbooks;
                            result.turns = turns;

                            // GameManger receives the result before the UI refresh flag is set.
                            Beltera.GameManger.Instance.OnUserFightRecive(result);
                            UIManager.Instance.UpdateUserInfo = true;

                           

                      

                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }//fight NPC
      

        /// <summary>
        /// On status 0 stores the reply's three ids as mon1 to mon3, so the server's order wins
        /// over the order that was requested.
        /// </summary>
        void OnChangeMonsters(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int mon1 = data["mon1"].AsInt;
                            int mon2 = data["mon2"].AsInt;
                            int mon3 = data["mon3"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.mon1 = mon1;
                            Beltera.GameManger.Instance.ThePlayer.mon2 = mon2;
                            Beltera.GameManger.Instance.ThePlayer.mon3 = mon3;

       
                            UIManager.Instance.UpdateUserInfo = true;
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        } //Change monsters

        /// <summary>
        /// On status 0 builds an Npc, with its monsters, from the reply's "npc" node and stores it
        /// in MapNpcs under its id. Every status then ends in OnRequestNpcRecive.
        /// </summary>
        void OnFightUI(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    // Stays -1 unless the status 0 branch overwrites it, so GameManger receives -1
                    // for every other status.
                    int id = -1;
                    switch (status)
                    {
                        case 0:
                            JSONNode node = data["npc"];
                            Npc npc = new Npc()
                            {
                                id = node["id"].AsInt,
                                name = node["name"].Value,    
                                isplayer = node["isplayer"].AsInt,
                                userid = node["userid"].AsInt,
                                cups = node["cups"].AsInt,
                                level = node["level"].AsInt,
                                model = node["model"].AsInt,
                            };

                            // The monsters array is read without a null check, so a status 0 reply
                            // needs "npc" to contain one.
                            JSONArray monArray = node["monsters"].AsArray;                            
                            for (int i = 0; i < monArray.Count; i++)
                            {
                                JSONNode monNode = monArray[i];
                                Monster m = new Monster
                                {
                                    id = monNode["id"].AsInt,
                                    mid = monNode["monid"].AsInt,
                                    name = monNode["name"].Value,
                                    chance = monNode["chance"].AsInt,
                                    height = monNode["height"].AsFloat,
                                    weight = monNode["weight"].AsFloat,
                                    rarity = monNode["rarity"].AsInt,
                                    life = monNode["life"].AsFloat,
                                    attack = monNode["attack"].AsFloat,
                                    skill_hurt = monNode["skill_hurt"].AsFloat,
                                    skill_times = monNode["skill_times"].AsInt,
                                    catch_rate = monNode["catch_rate"].AsInt,
                                    run_rate = monNode["run_rate"].AsInt,
                                    exp = monNode["exp"].AsInt,
                                    level = monNode["level"].AsInt,
                                    ch = monNode["ch"].AsInt
                                };
                                npc.monsters.Add(m);
                            }

                            // Indexer assignment replaces any NPC already stored under the same
                            // id.
                            GameManger.Instance.MapNpcs[npc.id] = npc;
                            id = npc.id;
                                
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }

                    // Called after the switch, so it runs for every status, including ones that
                    // have no case.
                    GameManger.Instance.OnRequestNpcRecive(id);
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }

        /// <summary>
        /// On status 0 stores balls, candy and exp, adds the caught monster when the reply includes
        /// one, and applies the level and team slots only when their keys are present.
        /// </summary>
        void OnCatchMonster(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int balls = data["balls"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.balls = balls;

                            int candy = data["candy"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.candy = candy;

                            Beltera.GameManger.Instance.ThePlayer.exp = data["exp"].AsInt;

                            JSONNode monNode = data["monster"];
                            // The reply may omit "monster". This test, like the ones on newlevel
                            // and the mon slots below, relies on SimpleJSON's absent-key node
                            // comparing equal to null.
                            if (monNode != null)
                            {
                                Monster monster = new Monster();
                                monster.id = monNode["id"].AsInt;
                                monster.mid = monNode["monid"].AsInt;
                                monster.name = monNode["name"].Value;
                                monster.chance = monNode["chance"].AsInt;
                                monster.height = monNode["height"].AsFloat;
                                monster.weight = monNode["weight"].AsFloat;
                                monster.rarity = monNode["rarity"].AsInt;
                                monster.life = monNode["life"].AsFloat;
                                monster.attack = monNode["attack"].AsFloat;
                                monster.skill_hurt = monNode["skill_hurt"].AsFloat;
                                monster.skill_times = monNode["skill_times"].AsInt;
                                monster.catch_rate = monNode["catch_rate"].AsInt;
                                monster.run_rate = monNode["run_rate"].AsInt;
                                monster.exp = monNode["exp"].AsInt;
                                monster.level = monNode["level"].AsInt;
                                monster.ch = monNode["ch"].AsInt;

                                Beltera.GameManger.Instance.UserMonsters.Add(monster.id, monster);
                            }

                            if (data["newlevel"] != null)
                            {
                                int newlevel = data["newlevel"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.level = newlevel;
                            }
                            // Each team slot changes only when the reply names it. A reply with
                            // just "mon2" leaves mon1 and mon3 as they were.
                            if (data["mon1"] != null)
                            {
                                int mon1 = data["mon1"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.mon1 = mon1;
                            }
                            if (data["mon2"] != null)
                            {
                                int mon2 = data["mon2"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.mon2 = mon2;
                            }
                            if (data["mon3"] != null)
                            {
                                int mon3 = data["mon3"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.mon3 = mon3;
                            }
                           

                            UIManager.Instance.UpdateUserInfo = true;
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }

        /// <summary>
        /// On status 0 stores the shoes total, sets the refresh flag and then calls
        /// GameManger.OnStartFlyShoe, in that order.
        /// </summary>
        void OnFlyshoe(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int shoes = data["shoes"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.shoes = shoes;



                            UIManager.Instance.UpdateUserInfo = true;
                            GameManger.Instance.OnStartFlyShoe();
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }       

        /// <summary>
        /// On status 0 the gold total is always replaced, while each other item total changes only
        /// when its key is in the reply. Example: a reply with gold and picks updates those two and
        /// leaves balls, bait, shoes and expbooks as they were.
        /// </summary>
        void OnStore(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int gold = data["gold"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.gold = gold;

                            if (data["balls"] != null)
                            {
                                int balls = data["balls"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.balls = balls;
                            }
                            if (data["bait"] != null)
                            {
                                int bait = data["bait"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.bait = bait;
                            }
                            if (data["shoes"] != null)
                            {
                                int shoes = data["shoes"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.shoes = shoes;
                            }
                            if (data["picks"] != null)
                            {
                                int picks = data["picks"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.picks = picks;
                            }
                            if (data["expbooks"] != null)
                            {
                                int exp = data["expbooks"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.expbooks = exp;
                            }

                            UIManager.Instance.UpdateUserInfo = true;

                            // The coin sound plays after the totals and the refresh flag are set,
                            // for every successful purchase.
                            AudioManager.Main.PlayNewSound("Audio/coin");
                            break;

                        case 1:
                            break;

                        case 2:
                            break;

                        case 3:
                            break;

                        case 4:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnStore error:" + text);
            }
        }       

        /// <summary>
        /// On status 0 stores the model index. Unlike most handlers, it does not set
        /// UpdateUserInfo.
        /// </summary>
        void OnChangeModel(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int model = data["model"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.model = model;
                            break;

                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnChangeModel error:" + text);
            }
        }
        /// <summary>
        /// On status 0 stores the reply's name and does not set UpdateUserInfo.
        /// </summary>
        void OnChangeName(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            string name = data["name"].Value;
                            Beltera.GameManger.Instance.ThePlayer.name = name;
                            break;

                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnChangeName error:" + text);
            }
        }
        /// <summary>
        /// On status 0 replaces the gold total, refreshes the UI, shows the amount gained and plays
        /// the coin sound.
        /// </summary>
        void OnHitAdUI(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int gold = data["gold"].AsInt;
                            // The gain is worked out on the client, so the difference has to be
                            // taken before the total is overwritten. Example: 120 gold held and
                            // "gold":170 in the reply show "You got 50 coins!".
                            int diff = gold - Beltera.GameManger.Instance.ThePlayer.gold;
                            Beltera.GameManger.Instance.ThePlayer.gold = gold;
                            UIManager.Instance.UpdateUserInfo = true;

                            // default(Color) passes an all-zero color and leaves its use to
                            // ShowLabelWarning.
                            UIManager.Instance.ShowLabelWarning("You got " + diff.ToString() + " coins!", default(Color));

                            AudioManager.Main.PlayNewSound("Audio/coin");
                            break;

                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }

        /// <summary>
        /// On status 0 replaces the picks total and shows how many picks the reply added.
        /// </summary>
        void OnHitAdBox(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int picks = data["picks"].AsInt;
                            // Taken before the overwrite, as in OnHitAdUI. Example: 3 picks held
                            // and a reply of 5 show "You got 2 pick(s)!", and a reply below the
                            // held count would show a negative number.
                            int diff = picks - Beltera.GameManger.Instance.ThePlayer.picks;
                            Beltera.GameManger.Instance.ThePlayer.picks = picks;
                            UIManager.Instance.UpdateUserInfo = true;

                            UIManager.Instance.ShowLabelWarning("You got " + diff.ToString() + " pick(s)!", default(Color));
                            break;

                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitAdBox error:" + text);
            }
        }

        /// <summary>
        /// On status 0 stores picks, balls, candy and exp as new totals, and the level only when
        /// "newlevel" is present.
        /// </summary>
        void OnHitBox(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            int picks = data["picks"].AsInt;
                            int balls = data["balls"].AsInt;
                            int candy = data["candy"].AsInt;
                            int exp = data["exp"].AsInt;

                            Beltera.GameManger.Instance.ThePlayer.picks = picks;
                            Beltera.GameManger.Instance.ThePlayer.balls = balls;
                            Beltera.GameManger.Instance.ThePlayer.candy = candy;
                            Beltera.GameManger.Instance.ThePlayer.exp = exp;
                            if (data["newlevel"] != null)
                            {
                                int newlevel = data["newlevel"].AsInt;
                                Beltera.GameManger.Instance.ThePlayer.level = newlevel;
                            }                            

                            UIManager.Instance.UpdateUserInfo = true;
                            break;

                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("OnHitBox error:" + text);
            }
        }

        /// <summary>
        /// Walks a two-level object: tile keys "x_y", then sub-tile keys "x_y", each holding one
        /// map entry whose "type" picks the builder. Example:
        /// {"tiledata":{"3_7":{"12_4":{"type":"box",...}}}} calls OnBox with tile (3,7) and subtile
        /// (12,4).
        /// </summary>
        void OnMapTiles(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            JSONNode tileData = data["tiledata"];
                            foreach (KeyValuePair<string, JSONNode> kvpTile in tileData.AllChilds)
                            {
                                // Splitting on '_' and using int.Parse mean that a key without
                                // '_', or with parts that are not integers, throws inside the
                                // subscriber and stops the remaining entries.
                                string[] tileStr = kvpTile.Key.Split(new char[] { '_' });
                                Vector2 tile;
                                tile.x = int.Parse(tileStr[0]);
                                tile.y = int.Parse(tileStr[1]);

                                foreach (KeyValuePair<string, JSONNode> kvpSubTile in kvpTile.Value.AllChilds)
                                {
                                    string[] subTileStr = kvpSubTile.Key.Split(new char[] { '_' });
                                    Vector2 subtile;
                                    subtile.x = int.Parse(subTileStr[0]);
                                    subtile.y = int.Parse(subTileStr[1]);
                                    JSONNode mapData = kvpSubTile.Value;
                                    // Entries whose type is not monster, box, ad or npc are
                                    // skipped without any notice.
                                    if (mapData["type"].Value == "monster")
                                    {
                                        OnMonster(tile, subtile, mapData);
                                    }                                  
                                    else if (mapData["type"].Value == "box")
                                    {
                                        OnBox(tile, subtile, mapData);
                                    }
                                    else if (mapData["type"].Value == "ad")
                                    {
                                        OnADBox(tile, subtile, mapData);
                                    }
                                    else if (mapData["type"].Value == "npc")
                                    {
                                        OnNpc(tile, subtile, mapData);
                                    }
                                }
                            }
                            break;

                        case 1:
                            break;

                        case 2:
                            break;

                        case 3:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("map tiles error:" + text);
            }
        }
        /// <summary>
        /// Builds the Npc the same way as OnFightUI, but hands it to AddMapNpc with its tile and
        /// sub-tile instead of writing MapNpcs directly.
        /// </summary>
        void OnNpc(Vector2 tile, Vector2 subtile, JSONNode node)
        {
            Npc npc = new Npc()
            {
                id = node["id"].AsInt,
                name = node["name"].Value,
                isplayer = node["isplayer"].AsInt,
                userid = node["userid"].AsInt,
                cups = node["cups"].AsInt,
                level = node["level"].AsInt,
                model = node["model"].AsInt,
            };     

            JSONArray monArray = node["monsters"].AsArray;
            for (int i = 0; i < monArray.Count;i++)
            {
                JSONNode monNode = monArray[i];
                Monster m = new Monster
                {
                     id = monNode["id"].AsInt,
                     mid = monNode["monid"].AsInt,
                     name = monNode["name"].Value,
                     chance = monNode["chance"].AsInt,
                     height = monNode["height"].AsFloat,
                     weight = monNode["weight"].AsFloat,
                     rarity = monNode["rarity"].AsInt,
                     life = monNode["life"].AsFloat,
                     attack = monNode["attack"].AsFloat,
                     skill_hurt = monNode["skill_hurt"].AsFloat,
                     skill_times = monNode["skill_times"].AsInt,
                     catch_rate = monNode["catch_rate"].AsInt,
                     run_rate = monNode["run_rate"].AsInt,
                     exp = monNode["exp"].AsInt,
                     level = monNode["level"].AsInt,
                     ch = monNode["ch"].AsInt
                };
                npc.monsters.Add(m);
            }
            GameManger.Instance.AddMapNpc(tile, subtile, npc);
        }

        /// <summary>
        /// An ad box carries only its id and picks, which are passed to AddMapAdBox with its
        /// position.
        /// </summary>
        void OnADBox(Vector2 tile, Vector2 subtile, JSONNode node)
        {
            int id = node["id"].AsInt;
            int picks = node["picks"].AsInt;
           
            MapAdBox box = new MapAdBox(id,picks);

            GameManger.Instance.AddMapAdBox(tile, subtile, box);
        }

        /// <summary>
        /// Reads the box's counts and extras, and the three prize arrays as int lists in reply
        /// order, then passes all of them in the constructor's parameter order.
        /// </summary>
        void OnBox(Vector2 tile, Vector2 subtile, JSONNode node)
        {
            int id = node["id"].AsInt;
            int pick_per_box = node["pick_per_box"].AsInt;
            int number = node["number"].AsInt;

            int extra_ball = node["extra_ball"].AsInt;
            int extra_candy = node["extra_candy"].AsInt;
            int extra_exp = node["extra_exp"].AsInt;

            // The prize arrays are iterated without a null check, so every box entry needs
            // "prize_ball", "prize_candy" and "prize_exp" arrays.
            JSONArray prize_ball_array = node["prize_ball"].AsArray;
            List<int> prize_ball = new List<int>();
            foreach (JSONNode v in prize_ball_array)
            {
                prize_ball.Add(v.AsInt);
            }

            JSONArray prize_candy_array = node["prize_candy"].AsArray;
            List<int> prize_candy = new List<int>();
            foreach (JSONNode v in prize_candy_array)
            {
                prize_candy.Add(v.AsInt);
            }

            JSONArray prize_exp_array = node["prize_exp"].AsArray;
            List<int> prize_exp = new List<int>();
            foreach (JSONNode v in prize_exp_array)
            {
                prize_exp.Add(v.AsInt);
            }

            MapTreasureBox box = new MapTreasureBox(id, pick_per_box, number, extra_ball, extra_candy, extra_exp, prize_ball, prize_candy, prize_exp);

            GameManger.Instance.AddMapTreasureBox(tile, subtile, box);
        }

        /// <summary>
        /// Uses the same field mapping as the other monster readers and places the monster through
        /// AddMapMonster.
        /// </summary>
        void OnMonster(Vector2 tile, Vector2 subtile, JSONNode node)
        {           
            Monster monster = new Monster();
            monster.id = node["id"].AsInt;
            monster.mid = node["monid"].AsInt;
            monster.name = node["name"].Value;
            monster.chance = node["chance"].AsInt;
            monster.height = node["height"].AsFloat;
            monster.weight = node["weight"].AsFloat;
            monster.rarity = node["rarity"].AsInt;
            monster.chance = node["chance"].AsInt;
            monster.life = node["life"].AsFloat;
            monster.attack = node["attack"].AsFloat;
            monster.skill_hurt = node["skill_hurt"].AsFloat;
            monster.skill_times = node["skill_times"].AsInt;
            monster.catch_rate = node["catch_rate"].AsInt;
            monster.run_rate = node["run_rate"].AsInt;
            monster.exp = node["exp"].AsInt;
            monster.level = node["level"].AsInt;
            monster.ch = node["ch"].AsInt;

            GameManger.Instance.AddMapMonster(tile, subtile, monster);
        }

        /// <summary>
        /// Fetches the top list with the current session. It is the one request that leaves the
        /// send time unchanged, and OnUserInit calls it once the session is stored.
        /// </summary>
        public void RequestRankingList()
        {
            string url = ServerBaseUrl + "top/toplist";
            WWWForm form = new WWWForm();
            form.AddField("session", _session);

            ObservableWWW.Post(url, form).Subscribe(
                text =>
                {
                    OnRankingLists(text);
                },
                ex =>
                {
                    OnError(url, ex);
                }
            );
        }
        /// <summary>
        /// On status 0 stores the player's rank, then builds a RankingPlayer for each child of
        /// "top" with at most three monsters each and adds it to GameManger.RankingLists.
        /// </summary>
        void OnRankingLists(string text)
        {
            try
            {
                Observable.Start(() => JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data =>
                {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            GameManger.Instance.PlayerRank = data["rank"].AsInt;
                            JSONNode topnodes = data["top"];
                            // Positions are numbered from 1 in reply order. Example: three entries
                            // get TopValue 1, 2 and 3.
                            int topvalue = 1;
                            if (topnodes != null)
                            {
                                foreach (JSONNode node in topnodes.Childs)
                                {
                                    RankingPlayer rp = new RankingPlayer();
                                    rp.level = node["level"].AsInt;
                                    // Assigning the node to a string field relies on SimpleJSON's
                                    // implicit conversion of a node to its string value.
                                    rp.name = node["name"];
                                    rp.cups = node["cups"].AsInt;
                                    rp.TopValue = topvalue++;
                                    JSONNode petNodes = node["monsters"];                                   
                                    // k counts the monsters seen. The fourth one makes k equal 4
                                    // and ends the loop, so a player listed with five monsters
                                    // keeps three pets.
                                    int k = 0;                             
                                    rp.pets.Clear();

                                    foreach (JSONNode subnode in petNodes.Childs)
                                    {
                                        k++;
                                        if (k <= 3)
                                        {
                                            RankingPetUnit petunit = new RankingPetUnit();
                                            petunit.id = subnode["monid"].AsInt;
                                            petunit.name = subnode["name"];
                                            petunit.level = subnode["level"].AsInt;
                                            rp.pets.Add(petunit);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    GameManger.Instance.RankingLists.Add(rp);
                                }
                            }

                            break;

                        case 1:
                            break;

                        case 2:
                            break;

                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("user init error:" + text);
            }
        }

        /// <summary>
        /// Main login result. Status 0 stores the session and every player field, then the map
        /// address, the owned monsters and the level and prize tables, and finally tells GameManger
        /// that login succeeded and requests the ranking list.
        /// </summary>
        void OnUserInit(string text)
        {
            try
            {
                Observable.Start(()=>JSONNode.Parse(text)).ObserveOnMainThread().Subscribe(data => {
                    int status = data["status"].AsInt;
                    switch (status)
                    {
                        case 0:
                            // The session is stored first in this branch, because every later
                            // request reads it, including RequestRankingList at the end of this
                            // branch.
                            _session = data["session"].Value;
                            Beltera.GameManger.Instance.ThePlayer.name = data["name"].Value;
                            Beltera.GameManger.Instance.ThePlayer.model = data["model"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.gold = data["gold"].AsInt;

                            Beltera.GameManger.Instance.ThePlayer.level = data["level"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.exp = data["exp"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.cups = data["cups"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.balls = data["balls"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.picks = data["picks"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.bait = data["bait"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.candy = data["candy"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.expbooks = data["expbooks"].AsInt;
                            // Position comes back as floats, read with AsFloat rather than AsInt.
                            Beltera.GameManger.Instance.ThePlayer.lat = data["lat"].AsFloat;
                            Beltera.GameManger.Instance.ThePlayer.lon = data["lon"].AsFloat;

                            Beltera.GameManger.Instance.ThePlayer.shoes = data["shoes"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.mon1 = data["mon1"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.mon2 = data["mon2"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.mon3 = data["mon3"].AsInt;
                            Beltera.GameManger.Instance.ThePlayer.task = data["task"].AsInt;

                            // Replaces the map base address for as long as this instance lives.
                            this.MapBaseUrl = data["map_url"].Value;

                            GameManger.Instance.GiftboxDue = data["giftbox_due"].AsInt;
                            GameManger.Instance.GiftboxTime = data["giftbox_time"].AsInt;

                            //user's monsters
                            JSONNode monNodes = data["monsters"];
                            // The null test on "monsters" uses the same SimpleJSON absent-key
                            // rule, so a login without owned monsters leaves UserMonsters as it
                            // was.
                            if (monNodes != null)
                            {
                                foreach (JSONNode monNode in monNodes.Childs)
                                {
                                    Monster monster = new Monster();
                                    monster.id = monNode["id"].AsInt;
                                    monster.mid = monNode["monid"].AsInt;
                                    monster.name = monNode["name"].Value;
                                    monster.chance = monNode["chance"].AsInt;
                                    monster.height = monNode["height"].AsFloat;
                                    monster.weight = monNode["weight"].AsFloat;
                                    monster.rarity = monNode["rarity"].AsInt;
                                    monster.life = monNode["life"].AsFloat;
                                    monster.attack = monNode["attack"].AsFloat;
                                    monster.skill_hurt = monNode["skill_hurt"].AsFloat;
                                    monster.skill_times = monNode["skill_times"].AsInt;
                                    monster.catch_rate = monNode["catch_rate"].AsInt;
                                    monster.run_rate = monNode["run_rate"].AsInt;
                                    monster.exp = monNode["exp"].AsInt;
                                    monster.level = monNode["level"].AsInt;
                                    monster.ch = monNode["ch"].AsInt;

                                    // Owned monsters are keyed by their own id. Indexer assignment
                                    // means an id that appears twice keeps the later entry.
                                    GameManger.Instance.UserMonsters[monster.id] = monster;
                                }
                            }

                            // The view range is a plain int copied into GameManger.
                            GameManger.Instance.ViewRange = data["viewrange"].AsInt;

                            //user's level details
                            JSONNode lvinfoNodes = data["levelinfo"];
                            // Keys are level numbers written as strings, and values are ints.
                            // Example: {"2":100,"3":250} sets UserLevelInfo[2] to 100 and
                            // UserLevelInfo[3] to 250. Levels missing from the reply keep their
                            // earlier values.
                            foreach (KeyValuePair<string, JSONNode> keyvalue in lvinfoNodes.AllChilds)
                            {
                                int lv = int.Parse(keyvalue.Key);
                                int exp = keyvalue.Value.AsInt;

                                GameManger.Instance.UserLevelInfo[lv] = exp;
                            }

                            // MonsterLevelInfo is the only table cleared before it is refilled, so
                            // it matches the reply exactly. UserLevelInfo and TaskPrizes are only
                            // overwritten key by key.
                            GameManger.Instance.MonsterLevelInfo.Clear();

                            JSONNode monlvinfoNodes = data["monlevels"];
                            // Each key is a level and each value an int array kept in order.
                            // Example: {"1":[10,20]} gives MonsterLevelInfo[1] = [10, 20].
                            foreach (KeyValuePair<string, JSONNode> keyvalue in monlvinfoNodes.AllChilds)
                            {
                                int lv = int.Parse(keyvalue.Key);
                                List<int> lvinfos = new List<int>();
                                JSONArray lvarray = keyvalue.Value.AsArray;
                                foreach (JSONNode vv in lvarray)
                                {
                                    lvinfos.Add(vv.AsInt);
                                }

                                GameManger.Instance.MonsterLevelInfo[lv] = lvinfos;
                            }

                            //task prize
                            JSONNode prizeNodes = data["taskprize"];
                            // Each task number key becomes a TaskPrize holding its gold, balls and
                            // candy, stored by task number.
                            foreach (KeyValuePair<string, JSONNode> keyvalue in prizeNodes.AllChilds)
                            {
                                int task = int.Parse(keyvalue.Key);
                                TaskPrize prize = new TaskPrize();
                                JSONNode node = keyvalue.Value;
                                prize.gold = node["gold"].AsInt;
                                prize.balls = node["balls"].AsInt;
                                prize.candy = node["candy"].AsInt;

                                GameManger.Instance.TaskPrizes[task] = prize;
                            }
                           
                            // GameManger hears of success only after every table above has been
                            // filled.
                            GameManger.Instance.OnUserInit(true);

                            //request the ranking list
                           RequestRankingList();

                            break;

                        case 1:
                            break;

                        case 2:
                            break;

                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.Log("user init error:" + text);
            }
        }

        /// <summary>
        /// Shared failure path for every request. It logs the path and the exception, then shows a
        /// red warning box titled "Error" with the text "Network Error.". Nothing is retried.
        /// </summary>
        void OnError(string url, System.Exception ex)
        {
            Debug.Log("Error fetching -> " + url + "\n exception:" + ex.ToString());
            XHFrameWork.DDOLSingleton<WarningWindowManager>.Instance.ShowMesasgeBox(new WarningMessage(WarningMessage.MessageEnumType.RedWarning, "Error", "Network Error.", string.Empty, string.Empty), null, null);
        }

        #endregion
    }
}
