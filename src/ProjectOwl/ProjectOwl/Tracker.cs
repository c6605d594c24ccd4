/*
 * Fetches a courier's tracking page over HTTP and turns it into PathItems. A static constructor
 * builds one shared list of CorporationInformation entries and a single shared Tracker; entries
 * are looked up by the numeric value of CourierCorporation. Tracking picks the entry and starts an
 * asynchronous download, decoded as UTF-8 or EUC-KR depending on the courier. When the download
 * completes, it creates the parser from the entry's type and passes the result to the caller's
 * callback. Entries without a parser type get no download.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProjectOwl.CourierCorp;
using System.Net;
using System.IO;

namespace ProjectOwl
{
    public class Tracker
    {
        /// <summary>
        /// Filled once in the static constructor. List position is the lookup key, because the
        /// lookups below index it with (int)CourierCorporation.
        /// </summary>
        static List<CorporationInformation> courierCorporations;
        static Tracker sharedTracker;

        public static List<CorporationInformation> CourierCorporations
        {
            get { return courierCorporations; }
        }

        public static Tracker SharedTracker
        {
            get { return sharedTracker; }
        }

        /// <summary>
        /// Be carefull on course of use the type parameters.
        /// </summary>
        static Tracker()
        {
            // Registering the code-pages provider makes Encoding.GetEncoding("euc-kr") in
            // PageDownloadByEucKr available. Without it, that call throws on runtimes that ship
            // only the core encodings.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            courierCorporations = new List<CorporationInformation>();

            // The first entry sits at index 0, the second at 1 and so on. The lookups assume each
            // CourierCorporation value equals the position of its entry, so entries must keep the
            // enum's order.
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://www.hanjin.co.kr/Delivery_html/inquiry/result_waybill.jsp?wbl_num={0}",
                    Name = "한진택배",
                    ParserType = typeof(HanjinParser),
                    Corporation = CourierCorporation.HanjinExpress
                });
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://www.yellowcap.co.kr/custom/inquiry_result.asp?INVOICE_NO={0}",
                    Name = "KGB옐로우캡",
                    ParserType = typeof(YellowCapParser),
                    Corporation = CourierCorporation.KGBYellowCapExpress
                });
            // A null ParserType marks a courier that only has a web address: IsItemTrackingSupport
            // reports false, and Tracking answers null without downloading.
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://service.epost.go.kr/trace.RetrieveRegiPrclDeliv.postal?sid1={0}",
                    Name = "우체국택배",
                    ParserType = null,
                    Corporation = CourierCorporation.E_Post
                });
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://www.innogis.co.kr/innogis/tracking_view.asp?invoice={0}",
                    Name = "이노지스",
                    ParserType = typeof(InnogisParser),
                    Corporation = CourierCorporation.Innogis
                });
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://www.doortodoor.co.kr/gmarket/jsp/cmn/Trackinggmarket_new.jsp?pTdNo={0}",
                    Name = "대한통운",
                    ParserType = typeof(DaehanParser),
                    Corporation = CourierCorporation.CJKoreaExpress
                });
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://www.kgbls.co.kr/sub5/trace.asp?f_slipno={0}",
                    Name = "KGB택배",
                    ParserType = typeof(KgbParser),
                    Corporation = CourierCorporation.KGBExpress
                });
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://www.dongbuexpress.co.kr/Html/Delivery/DeliveryCheckView.jsp?item_no={0}",
                    Name = "동부택배",
                    ParserType = typeof(DongbuParser),
                    Corporation = CourierCorporation.DongbuExpress
                });
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://nexs.cjgls.com/web/tracking_hth_pop.jsp?slipno={0}",
                    Name = "CJ GLS",
                    ParserType = typeof(CjglsParser),
                    Corporation = CourierCorporation.CJGLS
                });
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://service.epost.go.kr/trace.RetrieveEmsTrace.postal?ems_guban=E&POST_CODE={0}",
                    Name = "EMS",
                    ParserType = null,
                    Corporation = CourierCorporation.EMS
                });
            courierCorporations.Add(
                new CorporationInformation()
                {
                    URL = "http://www.tnt.com/webtracker/tracking.do?respLang=ko&respCountry=KR&cons={0}",
                    Name = "TNT Express",
                    ParserType = null,
                    Corporation = CourierCorporation.TNTExpress
                });
            courierCorporations.Add(
                new CorporationInformation()
                {
                    URL = "http://www.hlc.co.kr/hydex/jsp/tracking/trackingViewCus.jsp?InvNo={0}",
                    Name = "현대택배",
                    ParserType = null,
                    Corporation = CourierCorporation.HyundaeExpress
                });
            courierCorporations.Add(
                new CorporationInformation()
                {
                    URL = "http://www.kdexp.com/sub4_1.asp?stype=1&p_item={0}",
                    Name = "경동택배",
                    ParserType = null,
                    Corporation = CourierCorporation.KyoungdongExpress
                });
            courierCorporations.Add(
                new CorporationInformation() 
                { 
                    URL = "http://www.ilogen.com/ilogen.web.new/TRACE/AuctionTrace.aspx?slipno={0}",
                    Name = "로젠택배",
                    ParserType = typeof(LogenParser),
                    Corporation = CourierCorporation.LogenExpress
                });
            courierCorporations.Add(
                new CorporationInformation()
                {
                    URL = "http://www.dhl.co.kr/content/kr/ko/express/tracking.shtml?brand=DHL&AWB={0}",
                    Name = "DHL",
                    ParserType = null,
                    Corporation = CourierCorporation.DHL
                });
            courierCorporations.Add(
                new CorporationInformation()
                {
                    URL = "http://www.fedex.com/Tracking?cntry_code=kr&language=korean&tracknumbers={0}",
                    Name = "FedEx",
                    ParserType = null,
                    Corporation = CourierCorporation.FedEx
                });
            courierCorporations.Add(
                new CorporationInformation()
                {
                    URL = "http://www.ups.com/WebTracking/track?loc=ko_KR&InquiryNumber1={0}",
                    Name = "UPS",
                    ParserType = null,
                    Corporation = CourierCorporation.UPS
                });

            // The shared instance is created once here. Tracking keeps no instance state, so every
            // caller can use this one.
            sharedTracker = new Tracker();
        }

        public static bool IsItemTrackingSupport(CourierCorporation corp)
        {
            // An enum value outside the list's range throws ArgumentOutOfRangeException from the
            // list indexer.
            return courierCorporations[(int)corp].ParserType != null;
        }

        public static string GetTrackingWebsiteAddress(CourierCorporation corp, string num)
        {
            // Fills the {0} slot with the item number as given, with no URL encoding. For example,
            // a template ending in "?id={0}" with the number 123 gives "?id=123".
            return string.Format(courierCorporations[(int)corp].URL, num);
        }

        static bool PageDownload(string pageUrl, Action<string> downloadComplete)
        {
            // A blank address returns false and downloadComplete is never called; a null address
            // throws here. True means only that the request was started.
            if (pageUrl.Trim().Length == 0)
                return false;

            var hwr = HttpWebRequest.Create(pageUrl) as HttpWebRequest;
            hwr.Headers[HttpRequestHeader.ContentEncoding] = "utf-8";
            // This callback runs when the response arrives, usually on another thread, after the
            // method has already returned.
            hwr.BeginGetResponse(ar =>
            {
                string content = null;
                try
                {
                    var res = hwr.EndGetResponse(ar);
                    // The body is decoded as UTF-8 whatever charset the server declares.
                    var sr = new StreamReader(res.GetResponseStream(), System.Text.Encoding.UTF8);
                    content = sr.ReadToEnd();
                }
                catch
                {
                    // a failed download hands on no page, which the parser can't read
                }

                if (downloadComplete != null)
                    downloadComplete(content);
            }, null);

            return true;
        }

        /// <summary>
        /// Follows the same flow as PageDownload, except that the body is decoded as EUC-KR, which
        /// relies on the provider registered in the static constructor.
        /// </summary>
        static bool PageDownloadByEucKr(string pageUrl, Action<string> downloadComplete)
        {
            if (pageUrl.Trim().Length == 0)
                return false;

            var hwr = HttpWebRequest.Create(pageUrl) as HttpWebRequest;
            hwr.Headers[HttpRequestHeader.ContentEncoding] = "utf-8";
            hwr.BeginGetResponse(ar =>
            {
                string content = null;
                try
                {
                    var res = hwr.EndGetResponse(ar);
                    // GetEncoding("euc-kr") throws unless the code-pages provider is registered.
                    // The throw lands in the catch, so the callback still receives null content.
                    var sr = new StreamReader(res.GetResponseStream(), System.Text.Encoding.GetEncoding("euc-kr"));
                    content = sr.ReadToEnd();
                }
                catch
                {
                    // a failed download hands on no page, which the parser can't read
                }

                if (downloadComplete != null)
                    downloadComplete(content);
            }, null);

            return true;
        }

        /// <summary>
        /// parseComplete is called once per call. For couriers without a parser it runs
        /// synchronously with null; otherwise it runs from the download callback. The one exception
        /// is a blank formatted address, which skips the download and the callback entirely.
        /// </summary>
        public void Tracking(TrackItem trackingItem, Action<PathItem[]> parseComplete)
        {
            // Indexes by the enum's numeric value, in the same way as the static helpers.
            var corp = CourierCorporations[(int)trackingItem.CourierCorporation];

            if (corp.ParserType == null)
            {
                parseComplete(null);
                return;
            }

            // A fresh parser is created from the stored type for each download. A type that does
            // not implement IParser gives null, and the call on it throws into the catch below.
            Action<string> deleg = content =>
            {
                try
                {
                    IParser parser = Activator.CreateInstance(corp.ParserType) as IParser;
                    PathItem[] items = parser.Parse(content);
                    // A failed download passes null content, which makes the parser throw. A page
                    // missing its markers makes Parse return null, and reading Length then throws.
                    // Both cases end in the catch.
                    trackingItem.LastTrackedCount = items.Length;

                    parseComplete(items);
                }
                catch
                {
                    // Failure is reported as a single placeholder row with Unknown state and the
                    // current time rather than as null, and LastTrackedCount is reset to 0.
                    trackingItem.LastTrackedCount = 0;
                    parseComplete(new PathItem[]
                        {
                            new PathItem()
                            {
                                Terminal = "없음",
                                ArrivalTime = DateTime.Now,
                                State = CourierState.Unknown
                            },
                        });
                }
            };

            // These five couriers' pages are decoded as EUC-KR and all others as UTF-8. A courier
            // that gains a parser needs to be added here if its page is not UTF-8.
            if (trackingItem.CourierCorporation == CourierCorporation.DongbuExpress ||
                trackingItem.CourierCorporation == CourierCorporation.KGBYellowCapExpress ||
                trackingItem.CourierCorporation == CourierCorporation.HanjinExpress ||
                trackingItem.CourierCorporation == CourierCorporation.KGBExpress ||
                trackingItem.CourierCorporation == CourierCorporation.LogenExpress)
                PageDownloadByEucKr(string.Format(corp.URL, trackingItem.TrackItemNumber), deleg);
            else
                PageDownload(string.Format(corp.URL, trackingItem.TrackItemNumber), deleg);
        }
    }
}
