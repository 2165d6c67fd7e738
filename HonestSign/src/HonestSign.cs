/*
 * Wraps the marking-system web APIs and keeps the local state they need. Settings and four
 * observable lists of orders, reports and circulation records are read from files under the user's
 * application-data folder when the object is built, using a shared BinaryFormatter, and each list
 * is written back whenever items are added, removed or replaced. Before each order, code, report
 * or document call, the token cached in Settings is reused, or renewed once it is ten hours old: a
 * challenge is fetched, signed with a certificate from the current user's store and exchanged for
 * a token. Order, code, utilisation, dropout and report-status calls go to the second server pair
 * with a clientToken header. Authentication and document creation go to the first server. Failures
 * are rethrown as HonestSignException, with server error bodies turned into readable text.
 */
using HonestSign.Helpers;
using HonestSign.Helpers.Interfaces;
using HonestSign.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace HonestSign
{
    public class HonestSign : IHonestSign
    {
        /// <summary>
        /// Base addresses for authentication and document creation. The constructor picks the
        /// sandbox or production one from Settings.IsSandbox.
        /// </summary>
        private const string m_serverProduct = "https://ismp.crpt.ru";
        private const string m_serverSandbox = "https://markirovka.sandbox.crptech.ru";

        /// <summary>
        /// Base addresses for the order, codes, utilisation, dropout and report-status calls,
        /// chosen the same way as the pair above.
        /// </summary>
        private const string m_serverProductSuz = "https://suzgrid.crpt.ru";
        private const string m_serverSandboxSuz = "https://suz.sandbox.crptech.ru";

        /// <summary>
        /// Used both as the API name of one ProductGroupItems entry and as the pg query parameter
        /// of document creation, so putting into circulation targets this group whatever
        /// Settings.ProductGroup holds.
        /// </summary>
        private const string m_productGroup = "milk";

        /// <summary>
        /// Readonly, so the server choice is fixed once the constructor finishes; changing
        /// Settings.IsSandbox or Settings.Server later takes effect only in a new instance.
        /// </summary>
        private readonly string m_server;

        private readonly string m_serverSuz;

        private const string m_registartionKey = "<REGISTRATION_KEY>"; //Регистрационный ключ

        /// <summary>
        /// One static formatter serves every load and save of every instance.
        /// </summary>
        private static readonly BinaryFormatter m_formatter = new BinaryFormatter();

        /// <summary>
        /// The following paths are filled in by Init, so they are null until Init has run.
        /// </summary>
        private string m_settingsFileDir;

        private string m_settingsFilePath;
        private string m_markingOrdersFilePath;
        private string m_reportsOnUtilisationFilePath;
        private string m_reportsOnDropoutFilePath;
        private string m_puttingIntoCirculationsFilePath;

        /// <summary>
        /// Replaced wholesale by LoadSettings. It also carries the cached token and its creation
        /// time, which reach disk only through SaveSettings.
        /// </summary>
        public Settings Settings { get; private set; }
        /// <summary>
        /// The automatic save handlers are attached to the instance present at construction. A
        /// collection assigned later through this setter is not saved on change unless a Save
        /// method is called.
        /// </summary>
        public ObservableCollection<MarkingCodesOrder> MarkingCodesOrders { get; set; }
        public ObservableCollection<ReportOnUtilisation> ReportsOnUtilisation { get; set; }
        public ObservableCollection<ReportOnDropout> ReportsOnDropout { get; set; }
        public ObservableCollection<PuttingIntoCirculation> PuttingIntoCirculations { get; set; }
        /// <summary>
        /// Fixed lookup tables built in Init. Their ApiName values are what the request methods
        /// send to the servers.
        /// </summary>
        public List<ProductGroupItem> ProductGroupItems { get; private set; }
        public List<CisTypeItem> CisTypeItems { get; private set; }
        public List<CertificateType> CertificateTypes { get; private set; }
        public List<DropoutReason> DropoutReasonItems { get; private set; }
        public List<Models.OrderStatus> OrdersStatuses { get; private set; }
        public List<ReportStatus> ReportsStatuses { get; private set; }

        /// <summary>
        /// Construction reads every data file synchronously, so a corrupt or unreadable file makes
        /// the constructor throw.
        /// </summary>
        public HonestSign()
        {
            // Must run first because every Load method opens a path that Init sets.
            Init();
            LoadSettings();
            LoadMarkingCodesOrders();
            LoadReportsOnUtilisation();
            LoadReportsOnDropout();
            LoadPuttingIntoCirculations();
            // Handlers are attached only after loading, so they bind to the collections actually
            // loaded. CollectionChanged fires on add, remove, replace, move and reset but not on
            // edits inside an item, so item changes need an explicit Save call.
            MarkingCodesOrders.CollectionChanged += MarkingCodesOrders_CollectionChanged;
            ReportsOnUtilisation.CollectionChanged += ReportsOnUtilisation_CollectionChanged;
            ReportsOnDropout.CollectionChanged += ReportsOnDropout_CollectionChanged;
            PuttingIntoCirculations.CollectionChanged += PuttingIntoCirculations_CollectionChanged;
            if (Settings.IsSandbox)
            {
                m_server = m_serverSandbox;
                m_serverSuz = m_serverSandboxSuz;
            }
            else
            {
                m_server = m_serverProduct;
                m_serverSuz = m_serverProductSuz;
            }
            // A non-empty Settings.Server overrides both addresses, sending authentication and SUZ
            // calls to the same host regardless of the sandbox flag.
            if (!string.IsNullOrEmpty(Settings.Server))
                m_server = m_serverSuz = Settings.Server;
        }

        /// <summary>
        /// Loads the circulation records. A missing file leaves the property null, and the check
        /// below turns that into an empty collection.
        /// </summary>
        private void LoadPuttingIntoCirculations()
        {
            if (File.Exists(m_puttingIntoCirculationsFilePath))
            {
                using (var fs = new FileStream(m_puttingIntoCirculationsFilePath, FileMode.Open))
                {
                    PuttingIntoCirculations = (ObservableCollection<PuttingIntoCirculation>)m_formatter.Deserialize(fs);
                }
            }

            // Also covers a file whose serialized content is itself null.
            if (PuttingIntoCirculations == null)
            {
                PuttingIntoCirculations = new ObservableCollection<PuttingIntoCirculation>();
            }
        }

        /// <summary>
        /// Runs after every structural change to the list, so a bulk add of n items rewrites the
        /// file n times.
        /// </summary>
        private void PuttingIntoCirculations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SavePuttingIntoCirculations();
        }

        /// <summary>
        /// Public so callers can persist edits made inside existing items, which raise no
        /// CollectionChanged event.
        /// </summary>
        public void SavePuttingIntoCirculations()
        {
            using (var fs = new FileStream(m_puttingIntoCirculationsFilePath, FileMode.OpenOrCreate))
            {
                m_formatter.Serialize(fs, PuttingIntoCirculations);
            }
        }

        /// <summary>
        /// Same load pattern as the circulation records: absent file or null content gives an empty
        /// collection.
        /// </summary>
        private void LoadReportsOnDropout()
        {
            if (File.Exists(m_reportsOnDropoutFilePath))
            {
                using (var fs = new FileStream(m_reportsOnDropoutFilePath, FileMode.Open))
                {
                    ReportsOnDropout = (ObservableCollection<ReportOnDropout>)m_formatter.Deserialize(fs);
                }
            }

            if (ReportsOnDropout == null)
            {
                ReportsOnDropout = new ObservableCollection<ReportOnDropout>();
            }
        }

        private void ReportsOnDropout_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SaveReportsOnDropout();
        }

        public void SaveReportsOnDropout()
        {
            using (var fs = new FileStream(m_reportsOnDropoutFilePath, FileMode.OpenOrCreate))
            {
                m_formatter.Serialize(fs, ReportsOnDropout);
            }
        }

        public void SaveMarkingCodesOrders()
        {
            using (var fs = new FileStream(m_markingOrdersFilePath, FileMode.OpenOrCreate))
            {
                m_formatter.Serialize(fs, MarkingCodesOrders);
            }
        }

        /// <summary>
        /// Builds the lookup tables and computes the data file paths. The directory is created here
        /// so the later OpenOrCreate streams do not fail on a missing folder.
        /// </summary>
        private void Init()
        {
            // The first argument of each entry is the API name. Settings.ProductGroup.ApiName is
            // inserted into the codes URL, and the chosen item's ApiName fills product_group in
            // report bodies.
            ProductGroupItems = new List<ProductGroupItem>()
            {
                new ProductGroupItem("lp", 1, "Предметы одежды, белье постельное, столовое, туалетное и кухонное", 10),
                new ProductGroupItem("shoes", 2,"Обувные товары",1),
                new ProductGroupItem("tobacco", 3,"Табачная продукция",0),
                new ProductGroupItem("perfumery", 4,"Духи и туалетная вода",9),
                new ProductGroupItem("tires", 5,"Шины и покрышки пневматические резиновые новые",7),
                new ProductGroupItem("electronics", 6,"Фотокамеры (кроме кинокамер), фотовспышки и лампы-вспышки",8),
                new ProductGroupItem("pharma", 7,"Лекарственные препараты для медицинского применения",5),
                new ProductGroupItem(m_productGroup, 8,"Молочная продукция",20),
                new ProductGroupItem("bicycle", 9,"Велосипеды и велосипедные рамы",11),
                new ProductGroupItem("wheelchairs", 10,"Медицинские изделия",12),
                new ProductGroupItem("otp", 12,"Альтернативная табачная продукция",0),
                new ProductGroupItem("water", 13,"Питьевая вода",16),
                new ProductGroupItem("furs", 14,"Товары из натурального меха",0),
                new ProductGroupItem("beer", 15,"Пиво, напитки, изготавливаемые на основе пива и слабоалкогольные напитки",18),
                new ProductGroupItem("ncp", 16,"Никотиносодержащая продукция",0),
                new ProductGroupItem("bio", 17,"Биологически активные добавки к пище",23),
                new ProductGroupItem("antiseptic", 19,"Антисептики и дезинфицирующие средства",31),
                new ProductGroupItem("nabeer", 22,"Безалкогольное пиво",28),
                new ProductGroupItem("softdrinks", 23,"Соковая продукция и безалкогольные напитки",29),
            };

            // ApiName is sent as sntin_type in utilisation reports.
            CisTypeItems = new List<CisTypeItem>()
            {
                new CisTypeItem("UNIT","Единица товара"),
                new CisTypeItem("BUNDLE","Комплект"),
                new CisTypeItem("GROUP","Групповая потребительская упаковка"),
                new CisTypeItem("SET","Набор")
            };

            // ApiName is sent as dropout_reason in dropout reports.
            DropoutReasonItems = new List<DropoutReason>()
            {
                new DropoutReason("DEFECT","Брак"),
                new DropoutReason("EXPIRY","Истек срок годности"),
                new DropoutReason("QA_SAMPLES","Лабораторные образцы"),
                new DropoutReason("PRODUCT_RECALL","Отзыв с рынка"),
                new DropoutReason("COMPLAINTS","Рекламации"),
                new DropoutReason("PRODUCT_TESTING","Тестирование продукта"),
                new DropoutReason("DEMO_SAMPLES","Демонстрационные образцы"),
                new DropoutReason("OTHER","Другие причины"),
                new DropoutReason("DAMAGE_LOSS","Утрата товаров"),
                new DropoutReason("DESTRUCTION","Уничтожение товаров"),
                new DropoutReason("LIQUIDATION","Ликвидация предприятия"),
                new DropoutReason("CONFISCATION","Конфискация товаров"),
                new DropoutReason("OWN_USE_EXCISE","Использование для собственных нужд с уплатой акциза")
            };

            // Each entry pairs an API status code with its display text.
            OrdersStatuses = new List<Models.OrderStatus>()
            {
                new Models.OrderStatus("CREATED","Заказ создан"),
                new Models.OrderStatus("PENDING","Заказ ожидает подтверждения ГИС МТ"),
                new Models.OrderStatus("DECLINED","Заказ не подтверждён в ГИС МТ"),
                new Models.OrderStatus("APPROVED","Заказ подтверждён в ГИС МТ"),
                new Models.OrderStatus("READY","Заказ готов"),
                new Models.OrderStatus("CLOSED","Заказ закрыт")
            };

            // GetStatusOfReportAsync matches the upper-cased server status against these ApiName
            // values.
            ReportsStatuses = new List<ReportStatus>()
            {
                new ReportStatus("DRAFT","Отчет получен СУЗ (Черновик)"),
                new ReportStatus("PENDING","Отчет находится в ожидании"),
                new ReportStatus("READY_TO_SEND","Отчет готов к отправке в РЭ"),
                new ReportStatus("REJECTED","Отчет отклонен"),
                new ReportStatus("SENT","Отчет отправлен"),
                new ReportStatus("CHECK","Выполняется проверка метаданных отчёта"),
                new ReportStatus("SUCCESS","Отчёт обработан успешно"),
                new ReportStatus("FAILED","Отчёт обработан с ошибкой"),
                new ReportStatus("PARTIALLY","Отчёт обработан частично")
            };

            // ApiName is sent as certificate_document for each product when putting goods into
            // circulation.
            CertificateTypes = new List<CertificateType>()
            {
                new CertificateType("CONFORMITY_CERTIFICATE","Сертификат соответствия"),
                new CertificateType("CONFORMITY_DECLARATION","Декларация соответствия"),
                new CertificateType("STATE_REGISTRATION_CERTIFICATE","Свидетельство о государственной регистрации")
            };

            // CreateDirectory also creates any missing parent folders along this path.
            m_settingsFileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SimplePacking", "configs");
            if (!Directory.Exists(m_settingsFileDir))
            {
                Directory.CreateDirectory(m_settingsFileDir);
            }
            m_settingsFilePath = Path.Combine(m_settingsFileDir, "honestsignsettings.dat");
            m_markingOrdersFilePath = Path.Combine(m_settingsFileDir, "orders.dat");
            m_reportsOnUtilisationFilePath = Path.Combine(m_settingsFileDir, "reportsonutilisation.dat");
            m_reportsOnDropoutFilePath = Path.Combine(m_settingsFileDir, "reportsondropout.dat");
            m_puttingIntoCirculationsFilePath = Path.Combine(m_settingsFileDir, "puttingintocirculations.dat");
        }

        public void SaveReportsOnUtilisation()
        {
            using (var fs = new FileStream(m_reportsOnUtilisationFilePath, FileMode.OpenOrCreate))
            {
                m_formatter.Serialize(fs, ReportsOnUtilisation);
            }
        }

        private void LoadReportsOnUtilisation()
        {
            if (File.Exists(m_reportsOnUtilisationFilePath))
            {
                using (var fs = new FileStream(m_reportsOnUtilisationFilePath, FileMode.Open))
                {
                    ReportsOnUtilisation = (ObservableCollection<ReportOnUtilisation>)m_formatter.Deserialize(fs);
                }
            }

            if (ReportsOnUtilisation == null)
            {
                ReportsOnUtilisation = new ObservableCollection<ReportOnUtilisation>();
            }
        }

        private void ReportsOnUtilisation_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SaveReportsOnUtilisation();
        }

        private void LoadMarkingCodesOrders()
        {
            if (File.Exists(m_markingOrdersFilePath))
            {
                using (var fs = new FileStream(m_markingOrdersFilePath, FileMode.Open))
                {
                    MarkingCodesOrders = (ObservableCollection<MarkingCodesOrder>)m_formatter.Deserialize(fs);
                }
            }

            if (MarkingCodesOrders == null)
            {
                MarkingCodesOrders = new ObservableCollection<MarkingCodesOrder>();
            }
        }

        private void MarkingCodesOrders_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SaveMarkingCodesOrders();
        }

        /// <summary>
        /// Performs the full two-step login and caches the result in Settings with local time,
        /// without writing the settings file.
        /// </summary>
        private async Task<string> GetTokenAsync()
        {
            var uUIDAndDataResponse = await GetUUIDAndDataAsync();
            var token = await GetTokenAsync(uUIDAndDataResponse);
            Settings.Token = token;
            Settings.TokenCreateDateTime = DateTime.Now;
            return token;
        }

        /// <summary>
        /// Callers ignore the return value and read Settings.Token directly. A token created at
        /// 08:00 is reused at 17:59 (9.98 hours) and replaced at 18:00 (exactly 10). A token with a
        /// default creation time gives a huge span and is always replaced.
        /// </summary>
        private async Task<string> CheckToken()
        {
            if (string.IsNullOrWhiteSpace(Settings.Token))
            {
                return await GetTokenAsync();
            }
            var ts = DateTime.Now.Subtract(Settings.TokenCreateDateTime);
            if (ts.TotalHours >= 10)
            {
                return await GetTokenAsync();
            }
            return Settings.Token;
        }

        /// <summary>
        /// Sends the order JSON as the body and its detached signature in X-Signature. Requires
        /// OMSId and a certificate serial in Settings.
        /// </summary>
        public async Task<MarkingCodesOrderResponse> CreateAnOrderForTheIssueOfMarkingCodesAsync(MarkingCodesOrderReques orderForTheIssueOfMarkingCodesReques)
        {
            if (string.IsNullOrWhiteSpace(Settings.OMSId))
            {
                throw new HonestSignException("Укажите OmsID в настройках");
            }
            // Called outside the try, so token failures arrive as the HonestSignException already
            // built by the token methods and are not wrapped again.
            await CheckToken();
            var orderForTheIssueOfMarkingCodesResponse = new MarkingCodesOrderResponse();
            try
            {
                var postData = JObject.FromObject(orderForTheIssueOfMarkingCodesReques);
                // The signature is computed over the compact JSON string. Detached mode leaves the
                // content out of the CMS, so the server checks it against the request body.
                var data = WriteDataByEDS(postData.ToString(Formatting.None), true);
                var apiAccessor = new ApiAccessor(new Uri(m_serverSuz));
                var request = apiAccessor.MakeRequest()
                    .SetMethod(ApiRequestMethod.POST)
                    .SetPath("/api/v3/order")
                    .SetParameter("omsId", Settings.OMSId)
                    .SetHeader("clientToken", Settings.Token)
                    .SetHeader("X-Signature", data)
                    .SetContent(postData);

                var responceObject = (await apiAccessor.DoRequestAsync(request)).ResponceObject;

                orderForTheIssueOfMarkingCodesResponse.OmsId = responceObject.Value<string>("omsId");
                orderForTheIssueOfMarkingCodesResponse.OrderId = responceObject.Value<string>("orderId");
                orderForTheIssueOfMarkingCodesResponse.ExpectedCompleteTimestamp = responceObject.Value<long>("expectedCompleteTimestamp");
                return orderForTheIssueOfMarkingCodesResponse;
            }
            catch (WebException exp)
            {
                throw new HonestSignException(GetWebExceptionData(exp), exp);
            }
            catch (Exception exp)
            {
                throw new HonestSignException(exp.Message, exp);
            }
        }

        /// <summary>
        /// Overwrites the cached token but not its creation time. If the stored time is ten or more
        /// hours old, CheckToken replaces the supplied token with a fresh one.
        /// </summary>
        public Task<MarkingCodesOrderResponse> CreateAnOrderForTheIssueOfMarkingCodesAsync(string token, MarkingCodesOrderReques orderForTheIssueOfMarkingCodesReques)
        {
            Settings.Token = token;
            return CreateAnOrderForTheIssueOfMarkingCodesAsync(orderForTheIssueOfMarkingCodesReques);
        }

        /// <summary>
        /// Builds a message from a JSON error body. It appends every globalErrors[].error, every
        /// fieldErrors[].fieldError and a code/error_message pair. Missing members read as null
        /// through the dynamic JObject and are skipped. An empty result falls back to the
        /// WebException message.
        /// </summary>
        private string GetWebExceptionData(WebException webException)
        {
            try
            {
                var resultStream = new StreamReader(webException.Response.GetResponseStream());
                dynamic data = JsonConvert.DeserializeObject(resultStream.ReadToEnd());

                var exceptionMessage = new StringBuilder();

                if (data.globalErrors != null)
                {
                    foreach (var err in data.globalErrors)
                    {
                        exceptionMessage.AppendLine((string)err.error);
                    }
                }

                if (data.fieldErrors != null)
                {
                    foreach (var err in data.fieldErrors)
                    {
                        exceptionMessage.AppendLine((string)err.fieldError);
                    }
                }

                if (data.code != null && data.error_message != null)
                {
                    exceptionMessage.AppendLine(string.Format("Код ошибки: {0}\r\nОшибка: {1}", data.code, data.error_message));
                }
                
                return string.IsNullOrWhiteSpace(exceptionMessage.ToString()) ? webException.Message : exceptionMessage.ToString();

            }
            catch (Exception exp)
            {
                return $"  Exception: {exp.Message}\r\n  WebException: {webException.Message}";
            }
        }
        /// <summary>
        /// Used when an HTTP-successful answer lacks a token. Missing fields come back null and
        /// appear as empty text after their labels.
        /// </summary>
        private string GetHonestSignExceptionMessage(JToken jToken)
        {
            string code = jToken.Value<string>("code");
            string error_message = jToken.Value<string>("error_message");
            string description = jToken.Value<string>("description");
            return $"Код ошибки: {code}\r\nОшибка: {error_message}\r\nОписание: {description}";
        }

        /// <summary>
        /// The URL path embeds the selected product group, for example ApiName "milk" gives
        /// /api/v2/milk/codes. The four query parameters identify the order, station, how many
        /// codes and the GTIN.
        /// </summary>
        public async Task<MarkingCodesFromOrderResponse> GetMarkingCodesFromTheOrderAsync(string orderId, int quantity, string gtin)
        {
            if (string.IsNullOrWhiteSpace(Settings.OMSId))
            {
                throw new HonestSignException("Укажите OmsID в настройках");
            }
            if (Settings.ProductGroup == null)
            {
                throw new HonestSignException("Не выбрана товарная группа");
            }
            await CheckToken();
            try
            {
                var markingCodesFromOrderResponse = new MarkingCodesFromOrderResponse();
                var apiAccessor = new ApiAccessor(new Uri(m_serverSuz));
                var request = apiAccessor.MakeRequest()
                    .SetMethod(ApiRequestMethod.GET)
                    .SetPath("/api/v2/" + Settings.ProductGroup.ApiName + "/codes")
                    .SetParameter("orderId", orderId)
                    .SetParameter("omsId", Settings.OMSId)
                    .SetParameter("quantity", quantity.ToString())
                    .SetParameter("gtin", gtin)
                    .SetHeader("clientToken", Settings.Token);

                var responceObject = (await apiAccessor.DoRequestAsync(request)).ResponceObject;

                markingCodesFromOrderResponse.OmsId = responceObject.Value<string>("omsId");
                markingCodesFromOrderResponse.BlockId = responceObject.Value<string>("blockId");
                var codes = responceObject.Value<JArray>("codes");
                // A response without a codes array leaves codes null. The resulting
                // NullReferenceException is wrapped by the general catch below.
                markingCodesFromOrderResponse.Codes = codes.ToObject<List<string>>();

                return markingCodesFromOrderResponse;
            }
            catch (WebException exp)
            {
                throw new HonestSignException(GetWebExceptionData(exp), exp);
            }
            catch(Exception exp)
            {
                throw new HonestSignException(exp.Message, exp);
            }
        }

        /// <summary>
        /// Parameter order differs from the other overload: the token comes third, before gtin.
        /// Token age is handled as described for the order overload.
        /// </summary>
        public Task<MarkingCodesFromOrderResponse> GetMarkingCodesFromTheOrderAsync(string orderId, int qty, string token, string gtin)
        {
            Settings.Token = token;
            return GetMarkingCodesFromTheOrderAsync(orderId, qty, gtin);
        }

        /// <summary>
        /// Second step of login: posts the uuid and the signed challenge to the path ending in
        /// Settings.ConnIdentifier. The connection identifier must be set before any network call
        /// is made.
        /// </summary>
        public async Task<string> GetTokenAsync(UUIDAndDataResponse uUIDAndDataResponse)
        {
            if (string.IsNullOrWhiteSpace(Settings.ConnIdentifier))
            {
                throw new HonestSignException("Укажите идентификатор соединения в настройках");
            }
            try
            {
                var postData = JObject.FromObject(uUIDAndDataResponse);
                var apiAccessor = new ApiAccessor(new Uri(m_server));
                var request = apiAccessor.MakeRequest()
                    .SetMethod(ApiRequestMethod.POST)
                    .SetPath("/api/v3/auth/cert/" + Settings.ConnIdentifier)
                    .SetContent(postData);

                var responceObject = (await apiAccessor.DoRequestAsync(request)).ResponceObject;

                var token = responceObject.Value<string>("token");

                // A successful HTTP reply without a token is turned into an error built from its
                // code, error_message and description. The general catch below rewraps it with the
                // same message.
                if (string.IsNullOrWhiteSpace(token))
                {
                    throw new HonestSignException(GetHonestSignExceptionMessage(responceObject));
                }

                return token;
            }
            catch (WebException exp)
            {
                throw new HonestSignException(GetWebExceptionData(exp), exp);
            }
            catch (Exception exp)
            {
                throw new HonestSignException(exp.Message, exp);
            }
        }

        /// <summary>
        /// First step of login: fetches a uuid and a data string. The data is signed in attached
        /// mode, so the returned base64 CMS contains the challenge itself as well as the signature.
        /// </summary>
        public async Task<UUIDAndDataResponse> GetUUIDAndDataAsync()
        {
            try
            {
                var apiAccessor = new ApiAccessor(new Uri(m_server));
                var request = apiAccessor.MakeRequest()
                    .SetMethod(ApiRequestMethod.GET)
                    .SetPath("/api/v3/auth/cert/key");

                var responceObject = (await apiAccessor.DoRequestAsync(request)).ResponceObject;
                
                return new UUIDAndDataResponse()
                {
                    uuid = responceObject.Value<string>("uuid"),
                    data = WriteDataByEDS(responceObject.Value<string>("data"), false)

                };
            }
            catch (WebException exp)
            {
                throw new HonestSignException(GetWebExceptionData(exp), exp);
            }
            catch (Exception exp)
            {
                throw new HonestSignException(exp.Message, exp);
            }
        }

        /// <summary>
        /// Searches the current user's personal store by serial number with validOnly false, so
        /// expired or untrusted certificates still match. It returns the first match, or null when
        /// nothing matches. The store is closed before returning; the certificate object stays
        /// usable.
        /// </summary>
        public X509Certificate2 FindCertificate(string serialNumber)
        {
            X509Store xstore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            xstore.Open(OpenFlags.ReadOnly);

            var x509Certificate2Collection = xstore.Certificates.Find(X509FindType.FindBySerialNumber, serialNumber, false);

            xstore.Close();

            if (x509Certificate2Collection != null && x509Certificate2Collection.Count > 0)
            {
                return x509Certificate2Collection[0];
            }

            return null;
        }

        /// <summary>
        /// UTF-8 encodes the text, signs it with the certificate whose serial is in
        /// Settings.Certificate and returns base64. A missing certificate throws a plain Exception,
        /// which every caller's catch turns into HonestSignException.
        /// </summary>
        private string WriteDataByEDS(string data, bool detached)
        {
            var dataBytes = Encoding.UTF8.GetBytes(data);

            var currentCertificate = FindCertificate(Settings.Certificate);
            if (currentCertificate == null)
            {
                throw new Exception("Сертификат не найден!");
            }

            return Convert.ToBase64String(SignMsg(dataBytes, currentCertificate, detached));
        }

        /// <summary>
        /// Builds a CMS/PKCS #7 message with a default CmsSigner for the certificate.
        /// ComputeSignature needs the certificate's private key. Encode returns the DER bytes that
        /// WriteDataByEDS base64-encodes.
        /// </summary>
        private byte[] SignMsg(byte[] msgBytes, X509Certificate2 certificate, bool detached)
        {
            var contentInfo = new ContentInfo(msgBytes);

            var signedCms = new SignedCms(contentInfo, detached);
            var cmsSigner = new CmsSigner(certificate);
            // Sign the CMS/PKCS #7 message.
            signedCms.ComputeSignature(cmsSigner);

            return signedCms.Encode();
        }

        /// <summary>
        /// Lists every certificate in the current user's personal store, valid or not, in store
        /// enumeration order, for selection in the settings UI.
        /// </summary>
        public List<CertificateComboBoxItem> GetCertificates()
        {
            var list = new List<CertificateComboBoxItem>();
            var xstore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            xstore.Open(OpenFlags.ReadOnly);
            var enm = xstore.Certificates.GetEnumerator();
            while (enm.MoveNext())
            {
                var cert = enm.Current;
                list.Add(new CertificateComboBoxItem(cert));
            }
            xstore.Close();
            return list;
        }

        /// <summary>
        /// The only place settings reach disk, including a token refreshed by CheckToken.
        /// </summary>
        public void SaveSettings()
        {
            using (var fs = new FileStream(m_settingsFilePath, FileMode.OpenOrCreate))
            {
                m_formatter.Serialize(fs, Settings);
            }
        }

        /// <summary>
        /// Missing file or null content gives default Settings. Deserialization errors propagate to
        /// the constructor.
        /// </summary>
        private void LoadSettings()
        {
            if (File.Exists(m_settingsFilePath))
            {
                using (var fs = new FileStream(m_settingsFilePath, FileMode.Open))
                {
                    Settings = (Settings)m_formatter.Deserialize(fs);
                }
            }

            if (Settings == null)
            {
                Settings = new Settings();
            }
        }

        /// <summary>
        /// Unlike the SUZ calls, this does not check OMSId. It authenticates with a Bearer token,
        /// and the signature travels inside the JSON body instead of a header.
        /// </summary>
        public async Task<string> GotoPuttingIntoCirculationAsync(PuttingIntoCirculation puttingIntoCirculation)
        {           
            await CheckToken();
            try
            {
                // One product entry per code. Each entry repeats the record's production date, vsd
                // and tnved values and a one-element certificate list. Dates use yyyy-MM-dd, so
                // the time of day is dropped.
                var products = puttingIntoCirculation.Codes.Select(x => new
                {
                    uit_code = x,
                    production_date = puttingIntoCirculation.ProductionDate.ToString("yyyy-MM-dd"),
                    vsd_number = puttingIntoCirculation.VsdNumber,
                    tnved_code = puttingIntoCirculation.TnvedCode,
                    certificate_document = new[]
                    {
                            new 
                            {
                                certificate_document = puttingIntoCirculation.CertificateType.ApiName,
                                certificate_document_number = puttingIntoCirculation.CertificateNumber,
                                certificate_document_date = puttingIntoCirculation.CertificateDate.ToString("yyyy-MM-dd")
                            }
                    }
                });
                var productDocument = JObject.FromObject(new
                {
                   participant_inn = puttingIntoCirculation.ParticipantINN,
                   producer_inn = puttingIntoCirculation.ProducerINN,
                   owner_inn = puttingIntoCirculation.OwnerINN,
                   production_date = puttingIntoCirculation.ProductionDate.ToString("yyyy-MM-dd"),
                   production_type = "OWN_PRODUCTION",
                   products = products
                });

                // The same compact string is both signed and base64-encoded into ProductDocument.
                // The signature therefore covers exactly the bytes the server decodes, and
                // re-serializing between the two steps could break that match.
                var signedDocument = productDocument.ToString(Formatting.None);
                var signedDocumentSigned = WriteDataByEDS(signedDocument, true);

                productDocument = JObject.FromObject(new Document() 
                { 
                    DocumentFormat = "MANUAL",
                    ProductDocument = Convert.ToBase64String(Encoding.UTF8.GetBytes(signedDocument)),
                    Signature = signedDocumentSigned,
                    Type = "LP_INTRODUCE_GOODS"
                });
                var signedProductDocument = productDocument.ToString(Formatting.None);

                var apiAccessor = new ApiAccessor(new Uri(m_server));
                var request = apiAccessor.MakeRequest()
                    .SetMethod(ApiRequestMethod.POST)
                    .SetPath("/api/v3/true-api/lk/documents/create")
                    .SetParameter("pg", m_productGroup)
                    .SetHeader("Authorization", $"Bearer {Settings.Token}")
                    .SetContent(signedProductDocument);

                var responceObject = (await apiAccessor.DoRequestAsync(request)).ResponceObject;

                return "";

            }
            catch (WebException exp)
            {
                throw new HonestSignException(GetWebExceptionData(exp), exp);
            }
            catch (Exception exp)
            {
                throw new HonestSignException(exp.Message, exp);
            }
        }

        /// <summary>
        /// isExpDate decides whether expDate is sent as exp_date or as production_date.
        /// Convert.ToInt32 turns usedInProduction into 1 or 0. Returns the server's reportId, or
        /// null if the reply has none.
        /// </summary>
        public async Task<string> SendReportOnUtilisationOfMarkingCodesAsync(ProductGroupItem productGroupItem, string[] sntins, DateTime expDate, CisTypeItem cisTypeItem, bool usedInProduction = false, bool isExpDate = true)
        {
            if (string.IsNullOrWhiteSpace(Settings.OMSId))
            {
                throw new HonestSignException("Укажите OmsID в настройках");
            }
            await CheckToken();
            try
            {
                var reportDataExpDate = new
                {
                    product_group = productGroupItem.ApiName,
                    sntins = sntins,
                    utilisation_info = new
                    {
                        exp_date = expDate.ToString("yyyy-MM-dd"),
                        sntin_type = cisTypeItem.ApiName,
                        used_in_production = Convert.ToInt32(usedInProduction)
                    }
                };
                var reportDataProductionDate = new
                {
                    product_group = productGroupItem.ApiName,
                    sntins = sntins,
                    utilisation_info = new
                    {
                        production_date = expDate.ToString("yyyy-MM-dd"),
                        sntin_type = cisTypeItem.ApiName,
                        used_in_production = Convert.ToInt32(usedInProduction)
                    }
                };
                // Both shapes are built, but only the one selected here is serialized, signed and
                // sent, so the signature matches the posted body's content.
                var postData = isExpDate ? JObject.FromObject(reportDataExpDate) : JObject.FromObject(reportDataProductionDate);
                var reportData = postData.ToString(Formatting.None);
                var data = WriteDataByEDS(reportData, true);
                var apiAccessor = new ApiAccessor(new Uri(m_serverSuz));
                var request = apiAccessor.MakeRequest()
                    .SetMethod(ApiRequestMethod.POST)
                    .SetPath("/api/v3/utilisation")
                    .SetParameter("omsId", Settings.OMSId)
                    .SetHeader("clientToken", Settings.Token)
                    .SetHeader("X-Signature", data)
                    .SetContent(postData);

                var responceObject = (await apiAccessor.DoRequestAsync(request)).ResponceObject;

                return responceObject.Value<string>("reportId");
            }
            catch (WebException exp)
            {
                throw new HonestSignException(GetWebExceptionData(exp), exp);
            }
            catch (Exception exp)
            {
                throw new HonestSignException(exp.Message, exp.InnerException);
            }
        }

        /// <summary>
        /// Looks up the reported status among ReportsStatuses after upper-casing it, so "success"
        /// maps to the SUCCESS entry. An unknown value returns null. A reply without reportStatus
        /// fails on ToUpper and is wrapped by the general catch.
        /// </summary>
        public async Task<ReportStatus> GetStatusOfReportAsync(string reportId)
        {
            if (string.IsNullOrWhiteSpace(Settings.OMSId))
            {
                throw new HonestSignException("Укажите OmsID в настройках");
            }
            await CheckToken();
            try
            {
                var apiAccessor = new ApiAccessor(new Uri(m_serverSuz));
                var request = apiAccessor.MakeRequest()
                    .SetMethod(ApiRequestMethod.GET)
                    .SetPath("/api/v3/report/info")
                    .SetParameter("reportId", reportId)
                    .SetParameter("omsId", Settings.OMSId)
                    .SetHeader("clientToken", Settings.Token);

                var responceObject = (await apiAccessor.DoRequestAsync(request)).ResponceObject;

                var status = responceObject.Value<string>("reportStatus");

                return ReportsStatuses.FirstOrDefault(x => x.ApiName == status.ToUpper());
            }
            catch (WebException exp)
            {
                throw new HonestSignException(GetWebExceptionData(exp), exp);
            }
            catch (Exception exp)
            {
                throw new HonestSignException(exp.Message, exp.InnerException);
            }
        }

        /// <summary>
        /// Signs the compact JSON of product group, dropout reason and codes, then posts it with
        /// the detached signature in X-Signature. Returns the reportId from the reply, or null if
        /// absent.
        /// </summary>
        public async Task<string> SendReportOnDropoutOfMarkingCodesAsync(ProductGroupItem productGroupItem, string[] sntins, DropoutReason dropoutReason)
    {
            if (string.IsNullOrWhiteSpace(Settings.OMSId))
            {
                throw new HonestSignException("Укажите OmsID в настройках");
            }
            await CheckToken();
            try
            {
                var dropoutData = new
                {
                    product_group = productGroupItem.ApiName,
                    dropout_reason = dropoutReason.ApiName,
                    sntins = sntins
                };

                var postData = JObject.FromObject(dropoutData);
                var reportData = postData.ToString(Formatting.None);
                var data = WriteDataByEDS(reportData, true);
                var apiAccessor = new ApiAccessor(new Uri(m_serverSuz));
                var request = apiAccessor.MakeRequest()
                    .SetMethod(ApiRequestMethod.POST)
                    .SetPath("/api/v3/dropout")
                    .SetParameter("omsId", Settings.OMSId)
                    .SetHeader("clientToken", Settings.Token)
                    .SetHeader("X-Signature", data)
                    .SetContent(postData);

                var responceObject = (await apiAccessor.DoRequestAsync(request)).ResponceObject;

                return responceObject.Value<string>("reportId");
            }
            catch (WebException exp)
            {
                throw new HonestSignException(GetWebExceptionData(exp), exp);
            }
            catch (Exception exp)
            {
                throw new HonestSignException(exp.Message, exp.InnerException);
            }
        }
    }
}
