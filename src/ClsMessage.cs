/*
 * Builds two static lookup tables, card-status texts and message box definitions (text, title,
 * buttons, icon), and serves them to the program. MessageInit must run before any lookup, since
 * both tables are null until then, and the software type it receives sets the card-number digit
 * counts baked into some texts. GetMsgItem returns a stored entry, and its string and string[]
 * overloads replace the text with one built from the caller's arguments for entries whose stored
 * text is empty. The display methods hand the entry to an IPopUpMsgBox. ErrMsgAndAppEnd shows an
 * error and ends the process.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing.Printing;
using System.Collections.Generic;


namespace ETCPRO6
{
    public class ClsMessage
    {
        /// <summary>
        /// Filled by CardStatusMessageInit, with one text for each EN_CardStatus value.
        /// </summary>
        private static Dictionary<EN_CardStatus, string> _dicCardStatus;
        /// <summary>
        /// Filled by MessageTypeInit; NullMessage is the only EN_MessageType value never added.
        /// </summary>
        private static Dictionary<EN_MessageType, StMsgBoxItem> _dicMesageType;
        /// <summary>
        /// Assembly title, used as the caption of every box and inside the multiple-start message;
        /// null until MessageInit runs.
        /// </summary>
        private static string _strAppTitol;

        public enum EN_MessageType
        {
            NullMessage,

            MultipleActivatioPrevention,    //複数起動抑止
            DPISettingOrHigher,             //DPI設定が100％を超えています...
            ResolutionSettingOrLess,        //ETCPRO6の表示には「1024×666」以上の画面領域が必要になります。
            IniFile,                        //iniファイルが見つかりません。

            ComPort,                        //指定されたCOMポートが存在しないか既に使用中ため機器に接続できません。
            ComPortSetting1,                //複数の機器が見つかりました...
            ComPortSetting2,                //機器が見つかりませんでした...
            ComPortSetting3,                //選択されたCom**は存在しないか既に使用中のため選択できません。

            GroupNameSetting1,              //グループ名が入力されていません。
            GroupNameSetting2,              //グループ名に半角カンマが含まれています。
            GroupNameSetting3,              //グループ名を半角26文字以下、全角13文字以下にして下さい。

            CardNoSetting1,                 //カードNOが入力されていません。
            CardNoSetting2,                 //カードNOの桁数がXXXXXXXXXXでは...
            CardNoSetting3,                 //カードNOに半角数字以外の文字が含まれています。
            SelectionConditionSetting,      //開始日時より前の日時を終了日時に設定することは出来ません。

            NoCorrespondingData,            //該当データがありません。

            CardReading1,                   //カードNO:[XXXXXXXXXXXX]ではカード読み込みできません。
            CardReading2,                   //読み込んだカード情報は、カードNO:[XXXXXXXXXXXX]（他グループ含む）としてDBにすべて登録済みです。
            CardReading3,                   //カード読込中にエラーが発生しました...

            DataBaseRegistration1,          //カードNO:[XXXXXXXXXXXX]ではDB登録できません。
            DataBaseRegistration2,          //グループ名:[すべて]ではDB登録できません。
            DataBaseRegistration3,          //カードNO:[XXXXXXXXXXXX],グループ名:[ＯＯＯＯＯ]でDB登録を行います。よろしいですか?
            DataBaseRegistration4,          //DB登録が完了しました。
            DataBaseRegistration6,          //カードNO:[XXXXXXXXXXXX]ではDB登録できません。
            DataBaseRegistration7,          //カードNO:[XXXXXX]ではDB登録できません。（Futansha3）

            DataBaseRead,                   //"DB登録を行わずに DB読込を行うと現在表示されている利用履歴は削除されます。よろしいですか?"

            DataDelete1,                    //現在表示されている「XXXXXの利用履歴」をデータベースから削除します。よろしいですか?
            DataDelete2,                    //DB削除が完了しました。

            StandardPrinting1,              //プリンタが見つかりません。プリンタをインストールしてください。
            StandardPrinting2,              //カードNO:[XXXXXXXXXXXX]では印刷できません。
            StandardPrinting3,              //グループ名:[すべて]では印刷できません。
            StandardPrinting4,              //現在表示されているXXXXXの利用履歴を下記プリンタより印刷します...
            StandardPrinting5,              //標準印刷が完了しました。

            DesktopPrinting1,               //卓上プリンタからの応答がありません。
            DesktopPrinting2,               //用紙切れです。卓上プリンタに用紙を補充してください。

            CsvOutput1,                     //カードNO:[XXXXXXXXXXXX]ではCSV出力できません。
            CsvOutput2,                     //グループ名:[すべて]ではCSV出力できません。
            CsvOutput3,                     //同名のファイルが既に存在します。下記ﾌｧｲﾙに上書きを行いますか?
            CsvOutput4,                     //CSV出力が完了しました。
                                            

            DuplicateRecordDisplay1,        //現在表示されているXXXXXの利用履歴からカード番号以外が同じ項目を絞り込みます。よろしいですか?
            DuplicateRecordDisplay2,        //重複レコードはありません。
                                            
            DuplicateRecordRemoval1,        //カードNO:[XXXXXXXXXXXX]に該当する重複レコードを全て削除します。よろしいですか?
            DuplicateRecordRemoval2,        //重複レコード削除が完了しました。
                                            
            DetailedInformationCsvOutput1,  //同名のファイル（詳細情報付き）が既に存在します。下記ファイルに上書きを行いますか?
            DetailedInformationCsvOutput2   //詳細CSV出力が完了しました。


        }

        /// <summary>
        /// A value type, so each Add and each GetMsgItem call copies it; changing a returned item
        /// never alters the table.
        /// </summary>
        public struct StMsgBoxItem
        {
            public string strMessage;
            public string strTitol;
            public MessageBoxButtons buttons;
            public MessageBoxIcon icon;
        }

        //カード状態テキスト
        public enum EN_CardStatus
        {
            NoConnect,
            CardSetRequest,
            CheckingCard,
            CardOK,
            CardError,
            ReadingCard
        }



        /// <summary>
        /// A temporary instance is created only to call the private instance initializers, which
        /// fill the shared static tables. Calling it again rebuilds both tables, for example with
        /// another software type.
        /// </summary>
        public static void MessageInit(FrmMain.EN_SoftType en_SoftType, bool ZerGrayFlag = false)
        {

            AssemblyTitleAttribute AssemblyTitle = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(
                                                                                            Assembly.GetExecutingAssembly(),
                                                                                            typeof(AssemblyTitleAttribute));
            _strAppTitol = AssemblyTitle.Title;


            ClsMessage clsMessage = new ClsMessage();

            clsMessage.CardStatusMessageInit();
            clsMessage.MessageTypeInit(en_SoftType);
        }


        private void CardStatusMessageInit()
        {
            // Clearing before refilling lets MessageInit run more than once; without it the Add
            // calls below would throw on duplicate keys.
            if (_dicCardStatus != null)
            {
                _dicCardStatus.Clear();
            }
            else
            {
                _dicCardStatus = new Dictionary<EN_CardStatus, string>();

            }

            string strVal = "未接続";
            _dicCardStatus.Add(EN_CardStatus.NoConnect, strVal);

            strVal = "カードをセットしてください";
            _dicCardStatus.Add(EN_CardStatus.CardSetRequest, strVal);

            strVal = "カード認証中";
            _dicCardStatus.Add(EN_CardStatus.CheckingCard, strVal);

            strVal = "カード正常";
            _dicCardStatus.Add(EN_CardStatus.CardOK, strVal);

            strVal = "カードエラー";
            _dicCardStatus.Add(EN_CardStatus.CardError, strVal);

            strVal = "カード読込中";
            _dicCardStatus.Add(EN_CardStatus.ReadingCard, strVal);

        }

        /// <summary>
        /// Builds each entry by editing one of two reusable templates and adding a copy.
        /// </summary>
        private void MessageTypeInit(FrmMain.EN_SoftType en_SoftType)
        {
            if (_dicMesageType != null)
            {
                _dicMesageType.Clear();
            }
            else
            {
                _dicMesageType = new Dictionary<EN_MessageType, StMsgBoxItem>();
            }


            // Template for warnings: OK button and warning icon.
            StMsgBoxItem clsStMsgBoxItem;
            clsStMsgBoxItem.strTitol = _strAppTitol;
            clsStMsgBoxItem.buttons = MessageBoxButtons.OK;
            clsStMsgBoxItem.icon = MessageBoxIcon.Warning;

            // Template for informational and confirmation boxes. Its buttons are set before every
            // Add because the previous entry's buttons carry over otherwise.
            StMsgBoxItem funcMsgBoxItem;
            funcMsgBoxItem.strTitol = _strAppTitol;
            funcMsgBoxItem.buttons = MessageBoxButtons.OK;
            funcMsgBoxItem.icon = MessageBoxIcon.Information;


            string strMessage = "";

            //複数起動抑止
            strMessage = _strAppTitol + "を複数起動することは出来ません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.MultipleActivatioPrevention, clsStMsgBoxItem);

            //DPI設定が100％を超えています。
            strMessage = "フォントサイズを小さいフォントに変更してください。" + "\r\n"
                       + "現在ご利用のフォントには対応しておりません｡";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.DPISettingOrHigher, clsStMsgBoxItem);


            //ETCPRO6の表示には「1024×666」以上の画面領域が必要になります。
            strMessage = "";
            // Left empty on purpose; the string[] overload of GetMsgItem supplies this text. Every
            // other entry stored here with an empty string is completed the same way by one of the
            // two overloads.
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.ResolutionSettingOrLess, clsStMsgBoxItem);

            //iniファイルが見つかりません
            strMessage = "";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.IniFile, clsStMsgBoxItem);


            //指定されたCOMポートが存在しないか既に使用中ため機器に接続できません。
            strMessage = "指定されたCOMポートが存在しないか既に使用中ため機器に接続できません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.ComPort, clsStMsgBoxItem);


            //複数の機器が見つかりました
            strMessage = "複数の機器が見つかりました。" + "\r\n"
                       + "利用しない機器の電源を切るかパソコンから取り外してください｡";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.ComPortSetting1, clsStMsgBoxItem);

            //機器が見つかりません
            strMessage = "機器が見つかりませんでした。" + "\r\n"
                       + "パソコンとの接続または機器の電源が入っているか確認してください。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.ComPortSetting2, clsStMsgBoxItem);


            //選択されたCom**は存在しないか既に使用中のため選択できません。
            strMessage = "";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.ComPortSetting3, clsStMsgBoxItem);



            //グループ名が入力されていません。
            strMessage = "グループ名が入力されていません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.GroupNameSetting1, clsStMsgBoxItem);

            //グループ名に半角カンマが含まれています。
            strMessage = "グループ名に半角カンマが含まれています。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.GroupNameSetting2, clsStMsgBoxItem);


            //グループ名を半角26文字以下、全角13文字以下にして下さい。
            strMessage = "グループ名を半角26文字以下、全角13文字以下にして下さい。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.GroupNameSetting3, clsStMsgBoxItem);


            //カードNOが入力されていません。
            strMessage = "カードNOが入力されていません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.CardNoSetting1, clsStMsgBoxItem);

            //カードNOの桁数がXXXXXXXXXXでは...
            strMessage = "カードNOの桁数が";
            // For the ETC software type the text names 19 digits, otherwise 6; the string overload
            // of GetMsgItem replaces the whole text with the caller's digit count.
            strMessage += en_SoftType == FrmMain.EN_SoftType.ETC ? "19桁" : "6桁";
            strMessage += "ではありません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.CardNoSetting2, clsStMsgBoxItem);


            //カードNOに半角数字以外の文字が含まれています。
            strMessage = "カードNOに半角数字以外の文字が含まれています。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.CardNoSetting3, clsStMsgBoxItem);


            //開始日時より前の日時を終了日時に設定することは出来ません。
            strMessage = "開始日時より前の日時を終了日時に設定することは出来ません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.SelectionConditionSetting, clsStMsgBoxItem);


            //該当データがありません。
            strMessage = "該当データがありません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.NoCorrespondingData, clsStMsgBoxItem);



            //カードNO:[XXXXXXXXXXXX]ではカード読み込みできません。
            strMessage = "カードNO:[";
            // The card number shown is all zeros: 19 for ETC, otherwise 6.
            strMessage += en_SoftType == FrmMain.EN_SoftType.ETC ? new String('0', 19) : new String('0', 6);
            strMessage += "]ではカード読み込みできません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.CardReading1, clsStMsgBoxItem);


            //読み込んだカード情報は、カードNO:[XXXX……XXXXXX]（他グループ含む）としてDBにすべて登録済みです。
            strMessage = "";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.CardReading2, clsStMsgBoxItem);


            //カード読込中にエラーが発生しました。再度読み込みを実施してください。
            strMessage = "カード読込中にエラーが発生しました。" + "\r\n"
                       + "再度読み込みを実施してください。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.CardReading3, clsStMsgBoxItem);


            //カードNO:[XXXXXXXXXXXX]ではDB登録できません。
            strMessage = "カードNO:[";
            strMessage += en_SoftType == FrmMain.EN_SoftType.ETC ? new String('0', 19) : new String('0', 6);
            strMessage += "]ではDB登録できません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.DataBaseRegistration1, clsStMsgBoxItem);


            //カードNO:[XXXXXXXXXXXX]ではDB登録できません。
            strMessage = "カードNO:[";
            strMessage += en_SoftType == FrmMain.EN_SoftType.ETC ? new String('0', 19) : new String('0', 6);
            strMessage += "]ではDB登録できません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.DataBaseRegistration6, clsStMsgBoxItem);

            //カードNO:[XXXXXX]ではDB登録できません。（Futansha3）
            strMessage = "カードNO:[" + new String('0', 6) + "]ではDB登録できません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.DataBaseRegistration7, clsStMsgBoxItem);


            //グループ名:[すべて]ではDB登録できません。
            strMessage = "グループ名:[すべて]ではDB登録できません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.DataBaseRegistration2, clsStMsgBoxItem);



            //カードNO:[XXXXXXXXXXXX],グループ名:[ＯＯＯＯＯ]でDB登録を行います。よろしいですか?
            strMessage = "";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.YesNo;
            // A YesNo confirmation with an information icon, whose text comes from the string[]
            // overload using a card number and a group name.
            _dicMesageType.Add(EN_MessageType.DataBaseRegistration3, funcMsgBoxItem);

            //DB登録が完了しました。
            strMessage = "DB登録が完了しました。";
            funcMsgBoxItem.strMessage = strMessage;
            // Reset to OK because the template still holds YesNo from the previous entry.
            funcMsgBoxItem.buttons = MessageBoxButtons.OK;
            _dicMesageType.Add(EN_MessageType.DataBaseRegistration4, funcMsgBoxItem);


            //"DB登録を行わずに DB読込を行うと現在表示されている利用履歴は削除されます。よろしいですか?"
            strMessage = "DB登録を行わずに DB読込を行うと現在表示されている利用履歴は削除されます。" + "\r\n"
                       + "よろしいですか?";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.YesNo;
            _dicMesageType.Add(EN_MessageType.DataBaseRead, funcMsgBoxItem);



            //現在表示されているXXXXXの利用履歴をデータベースから削除します。よろしいですか?
            strMessage = "";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.YesNo;
            _dicMesageType.Add(EN_MessageType.DataDelete1, funcMsgBoxItem);


            //DB削除が完了しました。
            strMessage = "DB削除が完了しました。";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.OK;
            _dicMesageType.Add(EN_MessageType.DataDelete2, funcMsgBoxItem);


            //プリンタが見つかりません。プリンタをインストールしてください。
            strMessage = "プリンタが見つかりません。" + "\r\n"
                       + "プリンタをインストールしてください。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.StandardPrinting1, clsStMsgBoxItem);


            //カードNO:[XXXXXXXXXXXX]では印刷できません。
            strMessage = "カードNO:[";
            strMessage += en_SoftType == FrmMain.EN_SoftType.ETC ? new String('0', 19) : new String('0', 6);
            strMessage += "]では印刷できません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.StandardPrinting2, clsStMsgBoxItem);


            //グループ名:[すべて]では印刷できません。
            strMessage = "グループ名:[すべて]では 印刷 できません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.StandardPrinting3, clsStMsgBoxItem);


            //現在表示されているXXXXXの利用履歴を下記プリンタより印刷します。準備は宜しいですか?
            strMessage = "";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.YesNo;
            _dicMesageType.Add(EN_MessageType.StandardPrinting4, funcMsgBoxItem);


            //標準印刷が完了しました。
            strMessage = "標準印刷が完了しました。";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.OK;
            _dicMesageType.Add(EN_MessageType.StandardPrinting5, funcMsgBoxItem);



            //卓上プリンタからの応答がありません。
            strMessage = "卓上プリンタからの応答がありません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.DesktopPrinting1, clsStMsgBoxItem);

            //用紙切れです。卓上プリンタに用紙を補充してください。
            strMessage = "用紙切れです。" + "\r\n"
                       + "卓上プリンタに用紙を補充してください。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.DesktopPrinting2, clsStMsgBoxItem);



            //カードNO:[XXXXXXXXXXXX]ではCSV出力できません。
            strMessage = "カードNO:[";
            strMessage += en_SoftType == FrmMain.EN_SoftType.ETC ? new String('0', 19) : new String('0', 6);
            strMessage += "]ではCSV出力できません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.CsvOutput1, clsStMsgBoxItem);


            //グループ名:[すべて]ではCSV出力できません。
            strMessage = "グループ名:[すべて]ではCSV出力できません。";
            clsStMsgBoxItem.strMessage = strMessage;
            _dicMesageType.Add(EN_MessageType.CsvOutput2, clsStMsgBoxItem);


            //同名のファイルが既に存在します。下記ファイルに上書きを行いますか?
            strMessage = "";
            funcMsgBoxItem.strMessage = strMessage;
            // Three-way choice; the text built by the string overload says that choosing No
            // appends to the existing file instead of overwriting it.
            funcMsgBoxItem.buttons = MessageBoxButtons.YesNoCancel;
            _dicMesageType.Add(EN_MessageType.CsvOutput3, funcMsgBoxItem);


            //CSV出力が完了しました。
            strMessage = "CSV出力が完了しました。";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.OK;
            _dicMesageType.Add(EN_MessageType.CsvOutput4, funcMsgBoxItem);



            //現在表示されているXXXXXの利用履歴からカード番号以外が同じ項目を絞り込みます。よろしいですか?
            strMessage = "";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.YesNo;
            _dicMesageType.Add(EN_MessageType.DuplicateRecordDisplay1, funcMsgBoxItem);


            //重複レコードはありません。
            strMessage = "重複レコードはありません。";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.OK;
            _dicMesageType.Add(EN_MessageType.DuplicateRecordDisplay2, funcMsgBoxItem);




            //カードNO:[XXXXXXXXXXXX]に該当する重複レコードを全て削除します。よろしいですか?
            strMessage = "";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.YesNo;
            _dicMesageType.Add(EN_MessageType.DuplicateRecordRemoval1, funcMsgBoxItem);


            //重複レコード削除が完了しました。
            strMessage = "重複レコード削除が完了しました。";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.OK;
            _dicMesageType.Add(EN_MessageType.DuplicateRecordRemoval2, funcMsgBoxItem);



            //同名のファイル（詳細情報付き）が既に存在します。下記ファイルに上書きを行いますか?
            strMessage = "";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.YesNoCancel;
            _dicMesageType.Add(EN_MessageType.DetailedInformationCsvOutput1, funcMsgBoxItem);


            //詳細CSV出力が完了しました。
            strMessage = "詳細CSV出力が完了しました。";
            funcMsgBoxItem.strMessage = strMessage;
            funcMsgBoxItem.buttons = MessageBoxButtons.OK;
            _dicMesageType.Add(EN_MessageType.DetailedInformationCsvOutput2, funcMsgBoxItem);

        }



        /// <summary>
        /// Returns the stored entry unchanged, so entries completed by the overloads come back with
        /// empty text here. An unknown key such as NullMessage yields a default item with null
        /// strings, OK buttons and no icon.
        /// </summary>
        public static StMsgBoxItem GetMsgItem(EN_MessageType msgTypeKey)
        {
            StMsgBoxItem retItem;
            _dicMesageType.TryGetValue(msgTypeKey, out retItem);

            return retItem;
        }


        /// <summary>
        /// Looks up the title, buttons and icon, then always replaces the text. For keys not in the
        /// switch the text becomes empty, so this overload suits only the listed keys. For example
        /// CardNoSetting2 with "19" gives the digit-count message with 19 inserted.
        /// </summary>
        public static StMsgBoxItem GetMsgItem(EN_MessageType msgTypeKey, string strMoji)
        {
            StMsgBoxItem retItem;
            _dicMesageType.TryGetValue(msgTypeKey, out retItem);


            string strResoult = "";

            switch (msgTypeKey)
            {
                case EN_MessageType.IniFile:
                    strResoult = strMoji + "が見つかりません。";
                    break;

                case EN_MessageType.ComPortSetting3:
                    strResoult = "選択されたCom" + strMoji + "は存在しないか既に使用中のため選択できません。";
                    break;

                case EN_MessageType.CardNoSetting2:
                    strResoult = "カードNOの桁数が" + strMoji + "桁ではありません。";
                    break;

                case EN_MessageType.CardReading2:
                    strResoult = "読み込んだカード情報は、カードNO:[" + strMoji + "]（他グループ含む）としてDBにすべて登録済みです。";
                    break;

                case EN_MessageType.DataDelete1:
                    strResoult = "現在表示されている" + strMoji + "の利用履歴をデータベースから削除します。\r\nよろしいですか?";
                    break;

                case EN_MessageType.CsvOutput3:
                    strResoult = "同名のファイルが既に存在します。下記ファイルに上書きを行いますか？\r\n\r\n"
                        + strMoji + "\r\n\r\n"
                        + "※「いいえ」を選択した場合、既存のファイルに追加書込みを行います。";
                    break;
                case EN_MessageType.DuplicateRecordDisplay1:
                    strResoult = "現在表示されている" + strMoji + "の利用履歴からカード番号以外が同じ項目を絞り込みます。\r\nよろしいですか?";
                    break;
                case EN_MessageType.DuplicateRecordRemoval1:
                    strResoult = "カードNO:[" + strMoji + "]に該当する重複レコードを全て削除します。\r\nよろしいですか？";
                    break;
                case EN_MessageType.DetailedInformationCsvOutput1:
                    strResoult = "同名のファイル（詳細情報付き）が既に存在します。下記ファイルに上書きを行いますか？\r\n\r\n"
                        + strMoji + "\r\n\r\n"
                        + "※「いいえ」を選択した場合、既存のファイルに追加書込みを行います。";
                    break;
            }   //switch (msgTypeKey) {

            retItem.strMessage = strResoult;

            return retItem;
        }

        /// <summary>
        /// Like the string overload but takes several parts. DataBaseRegistration3 and
        /// StandardPrinting4 read elements 0 and 1, so the array must hold at least two items;
        /// ResolutionSettingOrLess ignores the array.
        /// </summary>
        public static StMsgBoxItem GetMsgItem(EN_MessageType msgTypeKey, string[] strMoji)
        {
            StMsgBoxItem retItem;
            _dicMesageType.TryGetValue(msgTypeKey, out retItem);


            string strResoult = "";

            switch (msgTypeKey)
            {

                case EN_MessageType.ResolutionSettingOrLess:
                    strResoult = "ETCPRO6の表示には「1024×666」以上の画面領域が必要になります。";
                    break;


                case EN_MessageType.DataBaseRegistration3:
                    strResoult = "カードNO:[" + strMoji[0] + "],グループ名:[" + strMoji[1] + "]でDB登録を行います。\r\nよろしいですか？";
                    break;

                case EN_MessageType.StandardPrinting4:
                    strResoult = "現在表示されている" + strMoji[0] + "の利用履歴を下記プリンタより印刷します。" + "\r\n"
                               + "準備は宜しいですが?" + "\r\n\r\n"
                               + strMoji[1] + "\r\n\r\n"
                               + "※用紙サイズはA4固定です。プリンタに用紙があることを確認してください。";
                    break;

            }   //switch (msgTypeKey) {

            retItem.strMessage = strResoult;

            return retItem;
        }

        /// <summary>
        /// Shows nothing when no box implementation is given.
        /// </summary>
        public static void DispMessage(IPopUpMsgBox ImsgBox, StMsgBoxItem boxItem)
        {
            //変更可能領域
            if (ImsgBox != null)
            {
                ImsgBox.DispMessage(boxItem);
            }
            //変更可能領域 END

        }

        /// <summary>
        /// Disables the active form while the box is shown and then restores its earlier Enabled
        /// state, so the user cannot act on it underneath. When no form of this application is
        /// active (ActiveForm is null), the box is shown without it.
        /// </summary>
        public static DialogResult DispMessageResult(IPopUpMsgBox ImsgBox, StMsgBoxItem boxItem)
        {
            //表示画面を強制非活性
            Form frmGetActivce = Form.ActiveForm;
            // Records the form's Enabled state so it can be restored afterwards; a form that was
            // already disabled therefore stays disabled.
            bool bolEnable = frmGetActivce?.Enabled ?? false;
            // Invoke runs the change on the form's UI thread, so this method can also be called
            // from a worker thread.
            frmGetActivce?.Invoke(new Action(() =>
            {
                frmGetActivce.Enabled = false;
            }));
            //表示画面を強制非活性 END


            //変更可能領域
            DialogResult retDialogRsult = DialogResult.Cancel;
            if (ImsgBox != null)
            {
                retDialogRsult = ImsgBox.DispMessageResult(boxItem);
            }
            //変更可能領域 END

            //表示画面を活性に戻す
            frmGetActivce?.Invoke(new Action(() =>
            {
                frmGetActivce.Enabled = bolEnable;
            }));
            //表示画面を活性に戻す　END

            return retDialogRsult;
        }


        /// <summary>
        /// Builds the text as message, error number in hexadecimal and detail; for example "Open
        /// failed", 255 and "COM3" give "Open failed ( 0xFF : COM3 )". It falls back to a standard
        /// MessageBox when no box implementation is given, then ends the process with exit code 0
        /// whatever the error number.
        /// </summary>
        public static void ErrMsgAndAppEnd(IPopUpMsgBox ImsgBox, string strValue, string strErrMessage, int intErrNum)
        {
            strValue = strErrMessage + " ( 0x" + intErrNum.ToString("X") + " : " + strValue + " )";
            ClsMessage.StMsgBoxItem stMsgBoxItem;
            stMsgBoxItem.strMessage = strValue;
            // Null if MessageInit has not run yet, so the box then has no caption text.
            stMsgBoxItem.strTitol = _strAppTitol;
            stMsgBoxItem.buttons = MessageBoxButtons.OK;
            stMsgBoxItem.icon = MessageBoxIcon.Error;

            //変更可能領域
            if (ImsgBox != null)
            {
                ImsgBox.DispMessage(stMsgBoxItem);
            }
            else
            {
                MessageBox.Show(stMsgBoxItem.strMessage, stMsgBoxItem.strTitol, stMsgBoxItem.buttons, stMsgBoxItem.icon);
            }
            //変更可能領域 END

            Environment.Exit(0);
        }



        //状態説明テキストを返却する
        public static string GetCardStatus(EN_CardStatus key)
        {
            // Returns an empty string for a key that is not in the table; the table itself must
            // already exist, so MessageInit has to run first.
            if (!_dicCardStatus.TryGetValue(key, out string value))
            {
                return "";
            }
            return value;
        }
    }
}
