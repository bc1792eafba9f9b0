/*
 * Shows a DICOM file as a tree-like tag list, a hex dump of the selected element, and its image
 * with frame playback. OpenFile resets the view and loads the file on a worker thread.
 * OpenFileThread posts OpenFileEnd back to the dispatcher, and an empty message there means
 * success. OpenFileEnd then fills m_List and picks a WPF pixel format. SetFrame decodes frames
 * into m_wb. Selecting a row fills m_dumpBuff, which ThreadDataDump formats into m_dumpText while
 * the dump timer moves the finished text into textDump, both under lock(this).
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Shapes;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;

namespace DicmDump
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Set by OpenFileThread on the worker thread and read by OpenFileEnd after it is posted
		/// back; null when loading failed.
		/// </summary>
		libdcmd.DcmFileFormat m_dcmFile;
		libdcmd.DicomImage m_dcmImage;

		/// <summary>
		/// Image attributes cached by OpenFileEnd for SetFrame; all are overwritten on each
		/// successful open.
		/// </summary>
		uint m_Width;
		uint m_Height;
		ushort m_bitAllocated;
		ushort m_bitStored;
		ushort m_highBit;
		ushort m_samplesPerPixels;
		ushort m_planarConfig;
		libdcmd.EP_Interpretation m_Interpretation;
		/// <summary>
		/// Bytes per bitmap row, from samples times bytes per sample times width; passed to every
		/// WritePixels call.
		/// </summary>
		int m_stride;
		/// <summary>
		/// Zero-based index of the frame on screen; labelFrameNum shows it plus one.
		/// </summary>
		int m_frame;
		int m_maxFrame;
		double m_wcenter;
		double m_wwidth;
		WriteableBitmap m_wb;
		/// <summary>
		/// Text produced by the dump thread and not yet shown; the worker appends to it and the
		/// dump timer drains it, always under lock(this).
		/// </summary>
		StringBuilder m_dumpText = new StringBuilder();
		/// <summary>
		/// Raw value of the selected element, filled before the dump thread starts and only read by
		/// that thread.
		/// </summary>
		byte[] m_dumpBuff = null;
		DispatcherTimer m_timerCinePlay;
		DispatcherTimer m_timerDispDump;
		Thread m_threadDump = null;
		/// <summary>
		/// Polled once per byte by ThreadDataDump; DisplayDumpThreadStop sets it and then joins the
		/// thread.
		/// </summary>
		bool m_threadDumpAbort = false;

		/// <summary>
		/// Bound to listView1, so a row's SelectedIndex is also its index here.
		/// </summary>
		ObservableCollection<DicomItem> m_List = new ObservableCollection<DicomItem>();

		string m_filePath;

		string[] m_charSet;

        #region 初期化

		/// <summary>
		/// RegisterCodec runs here, before any file can be opened. Both timers only get their Tick
		/// handlers; intervals are set when they are started.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
			libdcmd.Dicom.RegisterCodec();

            Title += " Ver:" + AssemblyVersion;

			// プレイ再生タイマ初期化
			m_timerCinePlay = new DispatcherTimer();
			m_timerCinePlay.Tick += new EventHandler(m_timerCinePlay_Tick);

			// ダンプ表示タイマ初期化
			m_timerDispDump = new DispatcherTimer();
			m_timerDispDump.Tick += new EventHandler(m_timerDispDump_Tick);

			gridProgress.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// The frame controls start disabled with a 0..1 slider until an opened file has more than
		/// one frame.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			buttonPlay.IsEnabled = false;
			buttonPause.IsEnabled = false;
			slider1.IsEnabled = false;
			slider1.Minimum = 0;
			slider1.Maximum = 1;
			slider1.Value = 0;
			
			listView1.DataContext = m_List;

			// 起動時のコマンドライン引数からファイルオープン
			string[] args = Environment.GetCommandLineArgs();
			// The first command-line argument is the program path, so a second one is taken as the
			// file to open.
			if (args.Length > 1)
			{
				// Queued with BeginInvoke so the open runs after the Loaded handler has returned.
				this.Dispatcher.BeginInvoke(new Action(delegate {
					m_filePath = args[1];
					textBox1.Text = m_filePath;
					OpenFile();
				}));
			}
		}

        /// <summary>
        /// 閉じたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void Window_Closed(object sender, EventArgs e)
		{
			// Joins a running dump thread so it does not outlive the window.
			DisplayDumpThreadStop();
		}

        /// <summary>
        /// 製品バージョン情報
        /// </summary>
        public String AssemblyVersion
        {
            get
            {
                System.Version ver =
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Minor is zero-padded to two digits, e.g. version 1.5 gives "1.05".
                return String.Format("{0}.{1:00}", ver.Major, ver.Minor);
            }
        }

        #endregion


		#region ファイル読込

		/// <summary>
		/// データ一覧作成
		/// </summary>
		/// <param name="dcmitem"></param>
		/// <param name="level"></param>
		/// <param name="syntax"></param>
		private void AddList(libdcmd.DcmItem dcmitem, string[] charSet, int level, libdcmd.E_TransferSyntax syntax)
		{
			for (uint i = 0; i < dcmitem.card(); i++)
			{
				libdcmd.DcmElement e = dcmitem.getElement(i);

				DicomItem item = new DicomItem(e, charSet, level);
				m_List.Add(item);

				if (e.getVR() == libdcmd.DcmEVR.EVR_SQ)
				{
					// アイテム
					libdcmd.DcmSeqenceOfItem sq = new libdcmd.DcmSeqenceOfItem(e);

					for (uint j = 0; j < sq.card(); j++)
					{
						libdcmd.DcmItem it = sq.getItem(j);

						DicomItem eItem = new DicomItem(it, level + 1);
						m_List.Add(eItem);

						AddList(it, charSet, level + 2, syntax);
					}
				}

				if (e.getGTag() == 0x7FE0 && e.getETag() == 0x0010)
				{
					// ピクセルシーケンス             
					libdcmd.DcmPixelData pix = new libdcmd.DcmPixelData(e);

					// ビットストリームをデコードせずにアイテムを走査する場合 true, アイテムを走査する場合 false
					libdcmd.DcmPixelSequence seq = null;
					bool ret = pix.getEncapsulatedRepresentation(syntax, new libdcmd.DcmRepresentationParameter(), out seq);

					if (ret == true)
					{   // 取得成功

						for (uint j = 0; j < seq.card(); j++)
						{
							libdcmd.DcmPixelItem pixItem = null;

							if (seq.getItem(out pixItem, j) == true)
							{
								DicomItem e2item = new DicomItem(pixItem, charSet, level + 1);
								m_List.Add(e2item);
							}
						}
					}
				}
			}
		}

		private void buttonOpen_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.DefaultExt = "dcm";
			dlg.Filter = "DICOM Files(*.dcm)|*.dcm|All(*.*)|*.*";
			dlg.FileName = textBox1.Text;

			if (dlg.ShowDialog() == true)
			{
				m_filePath = dlg.FileName;
				textBox1.Text = m_filePath;
				OpenFile();
			}
		}

		/// <summary>
		/// Order matters: stop playback and any dump thread and clear the display before dropping
		/// the old image. Only then is the worker started. The progress grid stays visible until
		/// OpenFileEnd hides it.
		/// </summary>
		private void OpenFile()
		{
			m_List.Clear();

			m_frame = 0;
			image1.Source = null;
			buttonPlay.IsEnabled = false;
			buttonPause.IsEnabled = false;
			slider1.IsEnabled = false;
			slider1.Minimum = 0;
			slider1.Maximum = 1;
			slider1.Value = 0;
			labelFrameNum.Visibility = System.Windows.Visibility.Hidden;

			m_timerCinePlay.Stop();
			DisplayDumpThreadStop();
			lock (this)
			{
				textDump.Text = "";
			}

			// The old image is disposed explicitly and the references cleared so GC.Collect can
			// reclaim them before the next load.
			if (m_dcmImage != null)
				m_dcmImage.Dispose();
			m_dcmImage = null;
			m_dcmFile = null;
			// ファイルロード用にメモリ解放しておく
			GC.Collect();

			labelProgressFileName.Content = string.Format("{0} を読込中です... しばらくお待ち下さい。", System.IO.Path.GetFileName(m_filePath));
			progressProgress.IsIndeterminate = true;
			gridProgress.Visibility = System.Windows.Visibility.Visible;
			// 別スレッドで起動
			Thread thread = new Thread(OpenFileThread);
			// OpenFileThread reports back only through Dispatcher.BeginInvoke(OpenFileEnd), so all
			// UI updates stay on the dispatcher thread.
			thread.Start();
		}

		/// <summary>
		/// ファイルオープン処理終了
		/// </summary>
		/// <param name="msg"></param>
		private void OpenFileEnd(string msg)
		{
			gridProgress.Visibility = System.Windows.Visibility.Hidden;

			libdcmd.DcmMetaInfo metaInfo = null;
			libdcmd.DcmDataset dataset = null;


			if (m_dcmFile != null)
			{
				metaInfo = m_dcmFile.getMetaInfo();
				dataset = m_dcmFile.getDataset();

				m_charSet = null;
				// Specific Character Set is read once and passed to every DicomItem so its strings
				// can be decoded with it.
				if (dataset.tagExists(libdcmd.DcmTagKey.DCM_SpecificCharacterSet, false))
				{
					m_charSet = dataset.findAndGetStringArray(libdcmd.DcmTagKey.DCM_SpecificCharacterSet, false);
				}

				// Meta info rows come first, then dataset rows; both are given the dataset's
				// original transfer syntax.
				if (metaInfo != null)
					AddList(metaInfo, m_charSet, 0, dataset.getOriginalXfer());
				if (dataset != null)
					AddList(dataset, m_charSet, 0, dataset.getOriginalXfer());

				// 先頭にスクロール
				if (listView1.Items.Count > 0)
				{
					listView1.ScrollIntoView(listView1.Items[0]);
				}
			}

			if (!string.IsNullOrEmpty(msg))
			{
				MessageBox.Show(msg);
				return;
			}

			// Only reached with an empty msg, which OpenFileThread sends only after m_dcmImage was
			// created with normal status.
			m_Interpretation = m_dcmImage.getPhotometricInterpretation();
			m_Width = m_dcmImage.getWidth();
			m_Height = m_dcmImage.getHeight();
			m_maxFrame = (int)m_dcmImage.getFrameCount();

			dataset.findAndGetUint16(libdcmd.DcmTagKey.DCM_BitsStored, ref m_bitStored, 0, false);
			dataset.findAndGetUint16(libdcmd.DcmTagKey.DCM_HighBit, ref m_highBit, 0, false);
			dataset.findAndGetUint16(libdcmd.DcmTagKey.DCM_SamplesPerPixel, ref m_samplesPerPixels, 0, false);
			dataset.findAndGetUint16(libdcmd.DcmTagKey.DCM_BitsAllocated, ref m_bitAllocated, 0, false);
			dataset.findAndGetUint16(libdcmd.DcmTagKey.DCM_PlanarConfiguration, ref m_planarConfig, 0, false);

			// Type 1 のはずが、0 の画像がある
			if (m_samplesPerPixels == 0)
			{
				m_samplesPerPixels = 1;
			}

			// ビットマップ作成
			PixelFormat format = PixelFormats.Default;

			// Only the values 0 and 1 are accepted.
			if (m_planarConfig > 1)
			{
				MessageBox.Show("未対応の画像形式です。(unexpected attribute 'PlanarConfiguration(" + m_planarConfig + ")' )");
				return;
			}

			// Monochrome maps to Gray8 or Gray16 by Bits Allocated. RGB maps to Rgb24 only with 3
			// samples. Palette color and YBR_FULL are drawn as Rgb24, and palette is forced to 3
			// samples to match. Any other case leaves Default and is rejected below.
			if (m_Interpretation == libdcmd.EP_Interpretation.EPI_Monochrome1 || m_Interpretation == libdcmd.EP_Interpretation.EPI_Monochrome2)
			{
				if (m_bitAllocated == 8)
				{
					format = PixelFormats.Gray8;
				}
				else if (m_bitAllocated == 16)
				{
					format = PixelFormats.Gray16;
				}
			}
			else if (m_Interpretation == libdcmd.EP_Interpretation.EPI_RGB)
			{
				if (m_samplesPerPixels == 3)
				{
					format = PixelFormats.Rgb24;
				}
			}
			else if (m_Interpretation == libdcmd.EP_Interpretation.EPI_PaletteColor)
			{
				m_samplesPerPixels = 3;
				format = PixelFormats.Rgb24;
			}
			else if (m_Interpretation == libdcmd.EP_Interpretation.EPI_YBR_Full)
			{
				format = PixelFormats.Rgb24;
			}

			if (format == PixelFormats.Default)
			{
				MessageBox.Show(string.Format("未対応の画像形式です。({0})", m_Interpretation.ToString()));
				return;
			}
			// Also rejects formats whose bits per pixel differ from samples times Bits Allocated,
			// e.g. 16-bit RGB (48 against 24). The long cast keeps the frame-size product from
			// overflowing before it is compared with int.MaxValue.
			if (m_Width == 0 || m_Height == 0 ||
				m_bitStored > m_bitAllocated ||
				m_samplesPerPixels * m_bitAllocated != format.BitsPerPixel ||
				(long)m_samplesPerPixels * m_bitAllocated / 8 * m_Width * m_Height > int.MaxValue)
			{
				MessageBox.Show(string.Format("未対応の画像形式です。(unexpected image attributes Columns={0} Rows={1} SamplesPerPixel={2} BitsAllocated={3} BitsStored={4})",
					m_Width, m_Height, m_samplesPerPixels, m_bitAllocated, m_bitStored));
				return;
			}
			// Example: RGB 640 wide gives 3 * 8 / 8 * 640 = 1920; 16-bit mono 512 wide gives 1024.
			m_stride = (int)(m_samplesPerPixels * m_bitAllocated / 8 * m_Width);

			dataset.findAndGetFloat64(libdcmd.DcmTagKey.DCM_WindowCenter, ref m_wcenter, 0, false);
			dataset.findAndGetFloat64(libdcmd.DcmTagKey.DCM_WindowWidth, ref m_wwidth, 0, false);
			// A window is applied to every monochrome image, and to any other image that carries a
			// nonzero center or width.
			if (m_Interpretation == libdcmd.EP_Interpretation.EPI_Monochrome1 ||
				m_Interpretation == libdcmd.EP_Interpretation.EPI_Monochrome2 ||
				m_wcenter != 0 ||
				m_wwidth != 0)
			{
				// Window Center/Width属性の指定がない場合、
				// 画像が光って表示される対策
				if (m_wcenter == 0 && m_wwidth == 0)
				{
					m_wcenter = 128.0;
					m_wwidth = 256.0;
				}
				m_dcmImage.setWindow(m_wcenter, m_wwidth);

				// DEBUG
				Console.WriteLine("{0}", m_Interpretation.ToString());
				Console.WriteLine("Set WL:{0} WW:{1}", m_wcenter, m_wwidth);
			}

			// Created once per file at the image's size and reused for every frame; only its
			// pixels are rewritten.
			m_wb = new WriteableBitmap((int)m_Width, (int)m_Height, 96.0, 96.0, format, null);

			// Multi-frame files enable Play and the slider, whose range is the zero-based frame
			// index.
			if (m_maxFrame > 1)
			{
				buttonPlay.IsEnabled = true;
				slider1.IsEnabled = true;
				slider1.Minimum = 0;
				slider1.Maximum = m_maxFrame - 1;
                labelFrameNum.Visibility = Visibility.Visible;
				labelFrameNum.Content = string.Format("{0}/{1}", m_frame + 1, m_maxFrame);
				// Moving the slider draws through slider1_ValueChanged; at 0 no change occurs, so
				// the frame is drawn directly.
				if (slider1.Value != 0)
				{
					slider1.Value = 0;
				}
				else
				{
					SetFrame(m_frame);
				}
			}
			else
			{
				SetFrame(m_frame);
			}
		}

		/// <summary>
		/// ファイル読込スレッド
		/// </summary>
		private void OpenFileThread()
		{
			m_dcmFile = new libdcmd.DcmFileFormat(true);
			bool ret = m_dcmFile.loadFile(
				m_filePath,
				libdcmd.E_TransferSyntax.EXS_Unknown,
				libdcmd.E_GrpLenEncoding.EGL_noChange,
				4096,
				libdcmd.E_FileReadMode.ERM_autoDetect);

			if (ret == true)
			{
				// ファイルの読み込みに成功した場合
				libdcmd.DcmDataset dataset = m_dcmFile.getDataset();

				m_dcmImage = new libdcmd.DicomImage(
					dataset,
					dataset.getOriginalXfer(),
					0,
					0,
					0);

				if (m_dcmImage.getStatus() != libdcmd.EI_Status.EIS_Normal)
				{
					// 未対応の画像形式
					this.Dispatcher.BeginInvoke(new Action<string>(OpenFileEnd), "未対応の画像形式です。(" + libdcmd.DicomImage.getString(m_dcmImage.getStatus()) + ")");
					return;
				}
				else
				{
					// 成功
					this.Dispatcher.BeginInvoke(new Action<string>(OpenFileEnd), "");

				}
			}
			else
			{
				// ファイルの読み込みに失敗した場合
				// =ファイルが存在しない
				// =ファイルが DICOM ファイルではなさそう

				// 表示しない
				m_dcmFile = null;
				this.Dispatcher.BeginInvoke(new Action<string>(OpenFileEnd), "未対応のファイルです。");
			}
		}

		#endregion



		#region 選択

		/// <summary>
		/// タグ選択
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (listView1.SelectedIndex >= 0)
			{
				m_timerDispDump.Stop();

				DisplayDumpThreadStop();
				lock (this)
				{
					textDump.Clear();
				}

				DicomItem item = m_List[listView1.SelectedIndex];
				libdcmd.DcmElement element = item.GetElement();

				// アイテム表示
				if (element == null)
				{
					// Rows without an element get an empty dump.
					return;
				}

				// ダンプ表示
				uint elLength = element.getLengthField();
				// Zero-length values, sequences and the lengths uint.MaxValue and 0xFEEEFEEE are
				// not dumped.
				if (elLength > 0 && elLength != uint.MaxValue && elLength != 0xFEEEFEEE && element.getVR() != libdcmd.DcmEVR.EVR_SQ)
				{
					// 【補足】
					// 巨大なデータ(0xFFFFFFFFなど)は、テキスト取得すると
					// とんでもない時間が掛るので除外する。
					try
					{
						// One buffer of the full declared length; a failed allocation ends here
						// with a message instead of propagating.
						m_dumpBuff = new byte[elLength];
					}
					catch (OutOfMemoryException)
					{
						MessageBox.Show("データを表示出来ません。(メモリ不足)");
						return;
					}
					catch (Exception ex)
					{
						MessageBox.Show("データを表示出来ません。(" + ex.Message + ")");
						return;
					}

					// The whole value is copied in little-endian byte order before the dump thread
					// reads it.
					element.getPartialValue(m_dumpBuff, 0, (uint)m_dumpBuff.Length, libdcmd.E_ByteOrder.EBO_LittleEndian);

					// The thread formats the text; the 10 ms timer moves it into textDump on the
					// UI thread.
					DisplayDumpThreadStart();

					m_timerDispDump.Interval = TimeSpan.FromMilliseconds(10);
					m_timerDispDump.Start();
				}
			}
		}
		#endregion

		/// <summary>
		/// 表示サイズ変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// 画像の表示サイズを Canvas に合わせる
			// ※ピクセル等倍はしない。
			image1.Width = e.NewSize.Width;
			image1.Height = e.NewSize.Height;
		}


		#region フレーム表示

		/// <summary>
		/// 画像フレーム表示
		/// </summary>
		/// <param name="frame"></param>
		private void SetFrame(int frame)
		{
			if (m_Interpretation == libdcmd.EP_Interpretation.EPI_Monochrome1 ||
				m_Interpretation == libdcmd.EP_Interpretation.EPI_Monochrome2)
			{
				if (m_bitAllocated == 8)
				{
					byte[] data = new byte[m_Width * m_Height];
					m_dcmImage.getOutputData(ref data, m_bitStored, (uint)frame, 0);
					if (m_Interpretation == libdcmd.EP_Interpretation.EPI_Monochrome1)
					{
						for (int i = 0; i < data.Length; i++)
						{
							// MONOCHROME1 shows low values as white, so each byte is inverted to
							// fit the Gray8 convention where 0 is black.
							data[i] = (byte)(~data[i]);
						}
					}
					SetData(data, (int)m_Width, (int)m_Height);
				}
				else if (m_bitAllocated == 16)
				{
					short[] data = new short[m_Width * m_Height];
					m_dcmImage.getOutputData(ref data, m_bitStored, (uint)frame, 0);
					for (int i = 0; i < data.Length; i++)
					{
						// Moves the high bit up to bit 15 to fill the Gray16 range; e.g. HighBit
						// 11 shifts by 4, so 4095 becomes 65520.
						data[i] <<= 15 - m_highBit;
					}
					if (m_Interpretation == libdcmd.EP_Interpretation.EPI_Monochrome1)
					{
						for (int i = 0; i < data.Length; i++)
						{
							data[i] = (short)(~data[i]);
						}
					}
					SetData(data, (int)m_Width, (int)m_Height);
				}
			}
			else 
            if (m_Interpretation == libdcmd.EP_Interpretation.EPI_RGB)
			{
				byte[] data = new byte[m_Width * m_Height * m_samplesPerPixels];
				int ret = m_dcmImage.getOutputData(ref data, m_bitStored, (uint)frame, 0);
				if (ret == 0)
				{
					MessageBox.Show("画像データの取得に失敗。(" + libdcmd.Dicom.GetStatusText() + ")");
					return;
				}
				
				SetData(data, (int)m_Width, (int)m_Height);
			}
			else 
            if (m_Interpretation == libdcmd.EP_Interpretation.EPI_PaletteColor)
			{
				byte[] data = new byte[m_Width * m_Height * m_samplesPerPixels];
				int ret = m_dcmImage.getOutputData(ref data, m_bitStored, (uint)frame, 0);
				if (ret == 0)
				{
					MessageBox.Show("画像データの取得に失敗。(" + libdcmd.Dicom.GetStatusText() + ")");
					return;
				}

				// RGB への色変換
				libdcmd.Dicom.swapBytes(data, 3);

				SetData(data, (int)m_Width, (int)m_Height);
			}
			else
            if (m_Interpretation == libdcmd.EP_Interpretation.EPI_YBR_Full)
			{
				byte[] data = new byte[m_Width * m_Height * m_samplesPerPixels];
				int ret = m_dcmImage.getOutputData(ref data, m_bitStored, (uint)frame, 0);
				if (ret == 0)
				{
					MessageBox.Show("画像データの取得に失敗。(" + libdcmd.Dicom.GetStatusText() + ")");
					return;
				}

				SetData(data, (int)m_Width, (int)m_Height);
			}
		}

		/// <summary>
		/// 画像指定フレーム
		/// </summary>
		/// <param name="frameData"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		private void SetData(byte[] frameData, int width, int height)
		{
			// Rewrites the whole bitmap from frameData using the stride computed in OpenFileEnd.
			m_wb.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), frameData, m_stride, 0);
			image1.Source = m_wb;
		}

		/// <summary>
		/// 画像指定フレーム
		/// </summary>
		/// <param name="frameData"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		private void SetData(short[] frameData, int width, int height)
		{
			// Same as the byte overload, used for Gray16 frames.
			m_wb.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), frameData, m_stride, 0);
			image1.Source = m_wb;
		}

		#endregion


		#region プレイ・一時停止

		/// <summary>
		/// プレイボタンを押したとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonPlay_Click(object sender, RoutedEventArgs e)
		{
			if (!m_timerCinePlay.IsEnabled)
			{
				// 33 ms per tick, about 30 frames per second.
				m_timerCinePlay.Interval = new TimeSpan(0, 0, 0, 0, 33);
				m_timerCinePlay.Start();
			}
			buttonPlay.IsEnabled = false;
			buttonPause.IsEnabled = true;
		}

		/// <summary>
		/// 一時停止ボタンを押したとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonPause_Click(object sender, RoutedEventArgs e)
		{
			m_timerCinePlay.Stop();
			buttonPlay.IsEnabled = true;
			buttonPause.IsEnabled = false;
		}

		/// <summary>
		/// タイマ更新時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_timerCinePlay_Tick(object sender, EventArgs e)
		{
			// Each tick only moves the slider; the frame is drawn by slider1_ValueChanged. After
			// the last frame it wraps to 0.
			if (slider1.Value < slider1.Maximum)
			{
				slider1.Value += 1;
			}
			else
			{
				// 最初から
				slider1.Value = 0;
			}
		}

		/// <summary>
		/// スライダー位置に更新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Skips redrawing when the value maps to the current frame.
			if (m_frame != (int)e.NewValue)
			{
				m_frame = (int)e.NewValue;
				labelFrameNum.Content = string.Format("{0}/{1}", m_frame + 1, m_maxFrame);
				SetFrame(m_frame);
			}
		}

		#endregion


		#region ダンプ文字列作成

		/// <summary>
		/// ダンプ表示スレッド開始
		/// </summary>
		private void DisplayDumpThreadStart()
		{
			// Any previous dump thread is stopped first, so at most one worker writes to
			// m_dumpText.
			if (m_threadDump != null)
			{
				DisplayDumpThreadStop();
			}

			m_threadDump = new Thread(ThreadDataDump);

			m_threadDumpAbort = false;
			m_threadDump.Start();
		}

		/// <summary>
		/// ダンプ表示スレッド終了
		/// </summary>
		private void DisplayDumpThreadStop()
		{
			if (m_threadDump != null)
			{
				m_threadDumpAbort = true;
				// Blocks the UI thread until the worker sees the flag, which it checks once per
				// byte.
				m_threadDump.Join();
				m_threadDump = null;
			}
		}

		/// <summary>
		/// データのダンプ
		/// </summary>
		private void ThreadDataDump()
		{
			string addr = "";
			string dataHex = "";
			string dataChar = "";
			m_dumpText.Length = 0;
			for (int i = 0; i < m_dumpBuff.Length; i++)
			{
				// 作成終了
				if (m_threadDumpAbort)
				{
					break;
				}


				if (addr == "")
				{
					addr = string.Format("{0:X8}", i);
				}

				dataHex += m_dumpBuff[i].ToString("X2");
				if (m_dumpBuff[i] >= 0x20 && m_dumpBuff[i] < 0x7F)
				{
					dataChar += System.Convert.ToChar(m_dumpBuff[i]);
				}
				else
				{
					dataChar += ".";
				}

				// Byte 15, 31, ... closes a line; other bytes get a separating space after their
				// hex pair.
				if ((i % 16) == 15)
				{
					lock (this)
					{
						// 1行完成(16文字ずつ出力)
                        m_dumpText.AppendLine(addr + "  " + dataHex + "  " + dataChar);
					}

					// 続けて処理すると、UIが応答無しになってしまうので画面更新後に再開する。
					if (m_dumpText.Length >= 4096)
					{
						Thread.Sleep(1);
					}

					addr = "";
					dataHex = "";
					dataChar = "";
				}
				else
				{
					dataHex += " ";	// 半角スペース1文字挿入
				}
			}

			// 余りを出力
			if (!string.IsNullOrEmpty(dataHex))
			{
				// A partial last line is padded to 47 characters, the width of 16 hex pairs with
				// spaces, so its character column aligns with the full lines.
				dataHex = dataHex.PadRight(16 * 3 - 1);

				lock (this)
				{
					m_dumpText.Append(addr + "  " + dataHex + "  " + dataChar);
				}
			}

			// DEBUG
			System.Console.WriteLine("スレッド終了");
		}

		/// <summary>
		/// ダンプテキスト表示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_timerDispDump_Tick(object sender, EventArgs e)
		{
			// Shares lock(this) with the dump thread, so each line is either fully shown or still
			// pending.
			lock (this)
			{
				if (m_dumpText.Length > 0)
				{
					textDump.AppendText(m_dumpText.ToString());
					m_dumpText.Length = 0;
				}
			}
		}

		#endregion

		/// <summary>
		/// ホームページボタン
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonHomepage_Click(object sender, RoutedEventArgs e)
		{
			// UseShellExecute hands the address to the shell's default handler instead of starting
			// it as a program.
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.tools-vendor.example/") { UseShellExecute = true });
		}

		private void listView1_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
		{
		}

		/// <summary>
		/// ドロップ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Drop(object sender, System.Windows.DragEventArgs e)
		{
			// ドラッグされたファイルを取得
			string[] dropFiles = e.Data.GetData(DataFormats.FileDrop) as string[];

			// Only the first dropped file is opened, queued so the drop handler returns first.
			if (dropFiles != null)
			{
				// CF_HDROP形式のとき
				this.Dispatcher.BeginInvoke(new Action(delegate
				{
					Activate();
					m_filePath = dropFiles[0];
					textBox1.Text = m_filePath;
					OpenFile();
				}));
			}
		}

		/// <summary>
		/// Shows the copy cursor only for file drops; Handled keeps other controls from overriding
		/// the effect.
		/// </summary>
		private void Window_PreviewDragOver(object sender, System.Windows.DragEventArgs e)
		{
			if (e.Data.GetData(DataFormats.FileDrop) != null)
			{
				e.Effects = System.Windows.DragDropEffects.Copy;
			}
			else
			{
				e.Effects = System.Windows.DragDropEffects.None;
			}
			e.Handled = true;
		}
	}
}
