using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace WPFChart3D
{
    public partial class Window1 : Window
    {
        private DynamicChart3D m_3dChart1;

        // Public Variable Decleration 
        public WPFChart.MagCalProcedure MagCal;
        public WPFChart.AccCalProcedure AccCal;
        public WPFChart.SdkDataCollection SdkCollection;

        // Private variable Declerations 
        private Thread MagCalThread;
        private Thread AccCalThread;
        private List<float>[] mProjectionVals;

        // Session Tracker -- Tracks current session configuration. 
        WPFChart.Session mCurrentSession;

        // Number of mag samples plotted since the plot was last initialized
        private int mSampleNum;

        // Window transform variables
        public TransformMatrix m_transformMatrix = new TransformMatrix();
        public int m_nChartModelIndex = -1;
        public int m_nSurfaceChartGridNo = 100;
        public int m_nScatterPlotDataNo = 5000;
        private ViewportRect m_selectRect = new ViewportRect();
        public int m_nRectModelIndex = -1;

        // Page storyboards: keyed resources of their elements, which the markup compiler gives no field
        public Storyboard AccCollectionStoryBoard { get { return (Storyboard)AccCollection.Resources["AccCollectionStoryBoard"]; } }
        public Storyboard AccCollectionStoryBoardBack { get { return (Storyboard)AccCollection.Resources["AccCollectionStoryBoardBack"]; } }
        public Storyboard MagCollectionStoryboard { get { return (Storyboard)MagCollection.Resources["MagCollectionStoryboard"]; } }
        public Storyboard MagCollectionStoryboardBack { get { return (Storyboard)MagCollection.Resources["MagCollectionStoryboardBack"]; } }
        public Storyboard canvasOn3DStoryboard { get { return (Storyboard)canvasOn3D.Resources["canvasOn3DStoryboard"]; } }

        // Timer that feeds the live mag data into the 3D plot
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Creates a new window
        /// </summary>
        public Window1()
        {
            InitializeComponent();
            SetViewport();
            InitMagScatterPlot(2000);

            // Creates a new SDK data collection object pointed at the local host
            SdkCollection = new WPFChart.SdkDataCollection("localhost");

            //Creates a new mag cal procedure with the sdk data collection passed into the constructor            
            MagCal = new WPFChart.MagCalProcedure(SdkCollection);

            //Creates a new acc cal proceudre  with the sdk data collection passed into the constructor
            AccCal = new WPFChart.AccCalProcedure(SdkCollection);
        }

        /// <summary>
        /// Sets the viewport, which is the export of the radar. This sets everything up
        /// </summary>
        private void SetViewport()
        {
            //Gives it a base set of values -1,-1
            m_selectRect.SetRect(new System.Windows.Point(-1.0, -1.0), new System.Windows.Point(-1.0, -1.0));

            //Creates a new model (the 3D object)
            Model3D model = new Model3D();

            // Get an array of all the mesh renderings of a specific object
            ArrayList meshes = m_selectRect.GetMeshes();

            // Updates the sphere model
            m_nRectModelIndex = model.UpdateModel(meshes, null, m_nRectModelIndex, MagCollection);
        }

        /// <summary>
        /// Add X Y Z coordinates to BOTH
        /// the 3D rendering and the live mag data graphs 
        /// </summary>
        /// <param name="xVal">X coordinate</param>
        /// <param name="yVal">Y coordinate</param>
        /// <param name="zVal">Z coordinate</param>
        public void AddToMagScatterPlot(float xVal, float yVal, float zVal)
        {
            #region Map Render:
            //Get the mag field data 
            mProjectionVals[0].Add(xVal);
            mProjectionVals[1].Add(yVal);
            mProjectionVals[2].Add(zVal);

            //Creates a new collection of meshes
            ArrayList meshes;

            //Creates a new model (the 3D object)
            Model3D model = new Model3D();

            //Creates a new vertex to put into the 3D model, as well as gives it certain characteristics
            ScatterPlotItem vertex = new ScatterPlotItem();
            vertex.w = 2;
            vertex.h = 2;
            vertex.x = xVal;
            vertex.y = yVal;
            vertex.z = zVal;
            vertex.shape = 4;
            vertex.color = Colors.OrangeRed;

            // Puts the vertex into the 3D model
            ((DynamicScatterChart3D)m_3dChart1).AddVertex(vertex);

            // Gets the data range
            m_3dChart1.GetDataRange();

            // Sets the 3 axis 
            m_3dChart1.SetAxes(mProjectionVals[0].Average(),
                mProjectionVals[1].Average(),
                mProjectionVals[2].Average(), 100, 100, 100);

            // Get an array of all the mesh renderings of a specific object
            meshes = ((DynamicScatterChart3D)m_3dChart1).GetMeshes();

            // Get a count of total vertices and total triangles
            UpdateModelSizeInfo(meshes);

            // Updates the stored model to whatever is the "newest" -- effectivly adding to the MagCollection viewport3d item
            m_nChartModelIndex = model.UpdateModel(meshes, null, m_nChartModelIndex, MagCollection);

            // Calculates the transformation matricies that are used for the different ins3adt axis' 
            //on the 3D model -- basically sets it so users will have the optimal viewing angle so that its easy to change viewed the model
            m_transformMatrix.CalculateProjectionMatrix(
                mProjectionVals[0].Average() - 100,
                mProjectionVals[0].Average() + 100,
                mProjectionVals[1].Average() - 100,
                mProjectionVals[1].Average() + 100,
                mProjectionVals[2].Average() - 100,
                mProjectionVals[2].Average() + 100, 0.5);

            // Makes the 3D model's axis' apply to the Axis Flip buttons 
            TransformChart();
            #endregion
        }

        /// <summary>
        /// Sets up the view port in the radar -- Sets the axis values in 0 and blank.
        /// </summary>
        /// <param name="bufferSize">How many points we will plot</param>
        public void InitMagScatterPlot(int bufferSize)
        {
            // A new chart replaces the old one, so every point plotted before is dropped.
            // bufferSize sets the chart's capacity.
            m_3dChart1 = new DynamicScatterChart3D();
            m_3dChart1.SetData(bufferSize);
            // The view transform is reset along with the data, so a new plot starts from the
            // default view.
            m_transformMatrix.SetCustomView();
            mSampleNum = 0;
            // Three separate lists, one each for X, Y and Z. Each Select call makes a new list, so
            // the axes never share storage.
            mProjectionVals = new[] { 0, 1, 2 }.Select(i => new List<float>()).ToArray();
        }

        /// <summary>
        /// Jump start function for the user using the 3D model to say if they WANT to update 
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="args">Arguments from the UI event such as the fact that a button was pressed</param>
        public void OnViewportMouseDown(object sender, MouseButtonEventArgs args)
        {
            Point mouseDownPoint = args.GetPosition(MagCollection);
            // Depending on which button the user presses, send them along to different spots but still based on the origin point 
            if (args.ChangedButton == MouseButton.Left)
            {
                // A left drag rotates the view. A right drag draws the selection rectangle, which
                // is finished on mouse up.
                m_transformMatrix.OnLBtnDown(mouseDownPoint);
            }
            else if (args.ChangedButton == MouseButton.Right)
            {
                m_selectRect.OnMouseDown(mouseDownPoint,
                    MagCollection, m_nRectModelIndex);
            }
        }

        /// <summary>
        /// On mouse move: rotates the 3D model while the left button is held,
        /// or drags the selection rectangle while the right button is held.
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="args">Arguments from the UI event such as the mouse moving</param>
        public void OnViewportMouseMove(object sender, MouseEventArgs args)
        {
            Point mouseMovePoint = args.GetPosition(MagCollection);
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                // TransformChart follows each move so the model turns while the mouse is dragged,
                // not only when the button is released.
                m_transformMatrix.OnMouseMove(mouseMovePoint, MagCollection);
                TransformChart();
            }
            else if (args.RightButton == MouseButtonState.Pressed)
            {
                m_selectRect.OnMouseMove(mouseMovePoint, MagCollection, m_nRectModelIndex);
            }
        }

        /// <summary>
        /// On mouse button up: Deterine which Axis is being shown currently. 
        /// This will the move the editable (green) axis to the one that the user requested via the button press.
        /// The function also highlights which axis is being shown and put on display.
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="args">Arguments from the UI event such as the mouse is no long being actively controlled</param>
        public void OnViewportMouseUp(object sender, MouseButtonEventArgs args)
        {
            Point mouseUpPoint = args.GetPosition(MagCollection);
            if (args.ChangedButton == MouseButton.Left)
            {
                m_transformMatrix.OnLBtnUp();
            }
            else if (args.ChangedButton == MouseButton.Right)
            {
                // A selection needs a plotted model. Before the first point, or when its geometry
                // is missing, the release is ignored.
                if (m_nChartModelIndex == -1) return;
                MeshGeometry3D meshGeometry = Model3D.GetGeometry(MagCollection, m_nChartModelIndex);
                if (meshGeometry == null) return;
                // Points inside the dragged rectangle, seen through the current projection, are
                // picked and then drawn in light gray.
                m_3dChart1.Select(m_selectRect, m_transformMatrix, MagCollection);
                m_3dChart1.HighlightSelection(meshGeometry, Color.FromRgb(200, 200, 200));
            }
        }

        /// <summary>
        /// On a key down press: CTRL or ALT -> within 3d model
        /// Defers the 3d model to its CTRL or ALT + functionality in within itself
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="args">Arguments from the UI event such as a key being pressed.</param>
        public void OnKeyDown(object sender, KeyEventArgs args)
        {
            // Keyboard changes go to the transform matrix and are applied to the chart at once.
            m_transformMatrix.OnKeyDown(args);
            TransformChart();
        }

        // This function adds up all the the object's vertices in the 3d renderin panel and counts all its triangles 
        private void UpdateModelSizeInfo(ArrayList meshs)
        {
            int meshNo = meshs.Count;
            int vertexNo = 0;
            int triangleNo = 0;
            for (int i = 0; i < meshNo; i++)
            {
                vertexNo += ((Mesh3D)meshs[i]).GetVertexNo();
                triangleNo += ((Mesh3D)meshs[i]).GetTriangleNo();
            }
        }

        // TransformChart() -- Takes the 3D model from machine cordinates to viewing cordinates. 
        private void TransformChart()
        {
            // Until the first point is plotted there is no chart model to transform.
            if (m_nChartModelIndex == -1) return;
            ModelVisual3D modelVisual = (ModelVisual3D)MagCollection.Children[m_nChartModelIndex];
            if (modelVisual.Content == null)
                return;
            // This requires the model's content transform to be a Transform3DGroup. Clearing it
            // first leaves exactly one matrix, so repeated calls replace the rotation instead of
            // stacking it.
            Transform3DGroup transformGroup = modelVisual.Content.Transform
                as Transform3DGroup;
            transformGroup.Children.Clear();
            transformGroup.Children.Add(new MatrixTransform3D(
                m_transformMatrix.m_totalMatrix));
        }

        #region Mag Plotter
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The calibration thread has ended, so the timer stops and the plot is rebuilt holding
            // one point at the origin. The tick still runs the checks below, so a pending reset or
            // a final sample can still be plotted.
            if (!MagCalThread.IsAlive)
            {
                dispatcherTimer.Stop();
                InitMagScatterPlot(3000);
                AddToMagScatterPlot(0f, 0f, 0f);
            }
            // PlotReset is shared with the calibration thread. The reset flag is read and cleared
            // under one lock, so a reset it asks for is applied once and a second request made
            // meanwhile is not lost.
            lock (MagCal.PlotReset)
            {
                if (MagCal.mReset)
                {
                    // Rebuilding with a 3000-point buffer and one origin point means the chart
                    // model exists again, so the transform and selection code have a valid model
                    // index.
                    InitMagScatterPlot(3000);
                    AddToMagScatterPlot(0f, 0f, 0f);
                    MagCal.mReset = false;
                }
            }
            // While the procedure reports the plot as off, the tick ends here and no samples are
            // plotted. The reset above still runs.
            lock (MagCal.PlotStatus)
            {
                if (!MagCal.mOn)
                {
                    return;
                }
            }
            // The sample lists are filled by another thread. The count check and the three Last()
            // reads stay under one lock so a list cannot be changed between them.
            lock (SdkCollection.ImMagDataSync)
            {
                // An empty list for this sensor means nothing has arrived yet; Last() would throw,
                // so the tick skips plotting.
                if (SdkCollection.MagXData[MagCal.SensorNumber].Count > 0)
                {
                    // Only the newest sample is plotted each tick. Samples that arrive between
                    // ticks are not drawn, so the plot thins out fast data instead of replaying
                    // it.
                    double x = SdkCollection.MagXData[MagCal.SensorNumber].Last();
                    double y = SdkCollection.MagYData[MagCal.SensorNumber].Last();
                    double z = SdkCollection.MagZData[MagCal.SensorNumber].Last();
                    AddToMagScatterPlot((float)x, (float)y, (float)z);
                    mSampleNum++;
                }
            }
        }
        #endregion

        /// <summary>
        /// On a save button click: If session is not incomplete apply your file with a name to a directory on the machine
        /// else display a pop up that says the session is incomplete, no data will be stored.
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void saveButton_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // If mCurrentSession is null, there is no session...
            if (mCurrentSession == null)
            {
                // Save before any session has started only shows a message.
                System.Windows.Forms.MessageBox.Show("Error: No Session Started...");
                return;
            }

            // Check to see if the session is complete
            if (mCurrentSession.SessionComplete())
            {
                // Creates a new file management object with the mag cal prodecure, acc cal procedure, and sdk data collection being passed in                    
                WPFChart.FileManagement fileManager = new WPFChart.FileManagement(MagCal, AccCal, SdkCollection);

                //Saves the file; false means a calibration was started again and not finished,
                //so the session's count still says complete but nothing was written
                if (!fileManager.Save())
                {
                    System.Windows.Forms.MessageBox.Show("Error: Session not yet complete...");
                    return;
                }

                //Pops up a message telling the user that the save successfully happened
                System.Windows.Forms.MessageBox.Show("Save successful");
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Error: Session not yet complete...");
                return;
            }
        }

        /// <summary>
        /// On close button click: Proceed to the closing the window
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void closeButton_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        #region Animation Controls

        /// <summary>
        /// On a new Calibration button click: Sets all 3D model axis to their original values. 
        /// Sets the session tracker to toggle both progress bars to incomplete. 
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void newCalibration_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // A new session replaces both procedures. The home buttons start disabled in the XAML
            // and are enabled only here, so the calibration steps are reached only after a session
            // object exists.
            MagCal = new WPFChart.MagCalProcedure(SdkCollection);
            AccCal = new WPFChart.AccCalProcedure(SdkCollection);
            mCurrentSession = new WPFChart.Session();
            DefaultPanelAccButton.IsEnabled = true;
            DefaultPanelMagButton.IsEnabled = true;
            // The completion text is reset because finishing a whole session overwrites it.
            CollectionCompleteTextBlock.Text = "Component Complete!";
            this.InitMagScatterPlot(3000);
            DefaultPanelSessionTextBlock.Visibility = Visibility.Collapsed;
            // The status bar then shows this session's count of completed tasks.
            SetSessionInfo();
        }

        /// <summary>
        /// On a mag selection button click: Sets connector page indexes and visibility properties for the correct purpose
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void magSelection_Click(System.Object sender, System.EventArgs e)
        {
            // Reset Transforms
            ResetTransforms();
            // Update the z indexes
            SetFwdZIdx();
            // Set Visibilites for the specific animation seq 
            MagSelection.Visibility = Visibility.Visible;
            AccSelection.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            AccCollection.Visibility = Visibility.Hidden;
            MagCollection.Visibility = Visibility.Hidden;
            MagCollectionResults.Visibility = Visibility.Hidden;
            CollectionComplete.Visibility = Visibility.Hidden;
            CollectionCompleteImage.Source = new System.Windows.Media.Imaging.BitmapImage(
                new Uri("pack://application:,,,/WPFChart;component/Resources/magCal.png"));
            // Finishing a session on the accelerometer step hides the image; each step shows it again.
            CollectionCompleteImage.Visibility = Visibility.Visible;
            statBar.Visibility = Visibility.Collapsed;


        }

        /// <summary>
        /// On an accelerometer selection button click:  Sets connector page indexes and visibility properties for the correct purpose
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void accSelection_Click(System.Object sender, System.EventArgs eventArgs)
        {
            // Reset Transforms
            ResetTransforms();
            // Update the z indexes
            SetFwdZIdx();
            AccSelection.Visibility = Visibility.Visible;
            MagSelection.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            AccCollection.Visibility = Visibility.Hidden;
            MagCollection.Visibility = Visibility.Hidden;
            MagCollectionResults.Visibility = Visibility.Hidden;
            CollectionComplete.Visibility = Visibility.Hidden;
            CollectionCompleteImage.Source = new System.Windows.Media.Imaging.BitmapImage(
                new Uri("pack://application:,,,/WPFChart;component/Resources/accCal.png"));
            // Finishing a session on the accelerometer step hides the image; each step shows it again.
            CollectionCompleteImage.Visibility = Visibility.Visible;
            statBar.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// On a mag configuration button click -- Set new index variables to make sure that the 3D objects are put on top of what is suppoosd to be 
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void magConfiguration_Click(System.Object sender, System.EventArgs e)
        {
            ResetCollectionPane();
            // Set Visibilites for the specific animation sequence
            canvasOn3D.Visibility = Visibility.Visible;
            MagCollection.Visibility = Visibility.Visible;
            AccSelection.Visibility = Visibility.Hidden;
            MagSelection.Visibility = Visibility.Hidden;
            AccCollection.Visibility = Visibility.Hidden;
            MagCollectionResults.Visibility = Visibility.Hidden;
            CollectionComplete.Visibility = Visibility.Hidden;

            // Init mag cal procedure
            MagCal = new WPFChart.MagCalProcedure(SdkCollection);
            // The plot is cleared before the timer and thread start, so points from an earlier
            // attempt are not shown.
            InitMagScatterPlot(3000);
            // The handler is removed before it is added, so pressing Start again never attaches it
            // twice and each tick runs it once. Removing a handler that is not attached does
            // nothing.
            dispatcherTimer.Tick -= dispatcherTimer_Tick;
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // A tick every 10 ms gives at most about 100 plotted points per second.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            dispatcherTimer.Start();
            // A background thread does not keep the process alive, so closing the window ends a
            // calibration still in progress.
            MagCalThread = new Thread(() => { MagCal.RunCalibration(this); })
            { IsBackground = true };
            // The thread gets the window so the procedure can reach the plot and the page
            // controls.
            MagCalThread.Start();
        }

        /// <summary>
        /// On accelerometer configuration button click set connector page indexes and visibility properties to setup accCal procedure correctly. 
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void accConfiguration_Click(System.Object sender, System.EventArgs e)
        {
            AccCollection.Visibility = Visibility.Visible;
            AccSelection.Visibility = Visibility.Hidden;
            MagSelection.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            MagCollectionResults.Visibility = Visibility.Hidden;
            CollectionComplete.Visibility = Visibility.Hidden;
            AccCal = new WPFChart.AccCalProcedure(SdkCollection);
            //Runs the acc cal procedure on a background thread
            AccCalThread = new Thread(() => { AccCal.RunCalibration(this); })
            { IsBackground = true };
            // Each Start makes a new AccCalProcedure and a new thread for it.
            AccCalThread.Start();
        }

        /// <summary>
        /// On a magnometer back button click: Sets all the index properties, resets the transformations, and adjusts connector / visibility properties to a back state
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void magConfigurationBack_Click(System.Object sender, System.EventArgs eventArgs)
        {
            SetBkwdIdx();
            ResetTransforms();
            // Set Visibilites for the specific animation sequence
            DefaultPanel.Visibility = Visibility.Visible;
            MagSelection.Visibility = Visibility.Visible;
            AccSelection.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            AccCollection.Visibility = Visibility.Hidden;
            MagCollection.Visibility = Visibility.Hidden;
            SetSessionInfo();
        }
        /// <summary>
        /// On a post magnetometer back button click: Sets the index property 
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void magConfigurationBackPost_Click(System.Object sender, System.EventArgs eventArgs)
        {
            // Update Index Function (FWD)
            SetFwdZIdx();
        }

        /// <summary>
        /// On a accelerometer back button click: Sets all the index properties, resets the transformations, and adjusts connector / visibility properties to a back state  
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void accConfigurationBack_Click(System.Object sender, System.EventArgs eventArgs)
        {
            // Update Index Function (BKWD)
            SetBkwdIdx();

            ResetTransforms();
            // Set Visibilites for the specific animation sequence
            DefaultPanel.Visibility = Visibility.Visible;
            AccSelection.Visibility = Visibility.Visible;
            MagSelection.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            AccCollection.Visibility = Visibility.Hidden;
            SetSessionInfo();
        }

        /// <summary>
        /// On a magnetometer collection button click: Resets all transformations, sets connector page indexes and visibility properties for desired behavior
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void magCollection_Click(System.Object sender, System.EventArgs eventArgs)
        {
            SetFwdZIdx();
            ResetTransforms();
            MagCollectionResults.Visibility = Visibility.Visible;
            DefaultPanel.Visibility = Visibility.Hidden;
            MagSelection.Visibility = Visibility.Hidden;
            AccSelection.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            AccCollection.Visibility = Visibility.Hidden;
            MagCollection.Visibility = Visibility.Hidden;
            CollectionComplete.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// On a magnetometer collection back button click: Resets all the index properties, resets the transformations, and adjusts connector / visibility properties to a back state
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void magCollectionBack_Click(System.Object sender, System.EventArgs eventArgs)
        {
            // Update Index Function (FWD)
            SetFwdZIdx();
            ResetCollectionPane();
            ResetTransforms();
            MagSelection.Visibility = Visibility.Visible;
            DefaultPanel.Visibility = Visibility.Hidden;
            MagCollectionResults.Visibility = Visibility.Hidden;
            AccSelection.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            AccCollection.Visibility = Visibility.Hidden;
            CollectionComplete.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// On a accelerometer collection button click: Resets all transformations, sets connector page indexes and visibility properties for desired behavior
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void accCollection_Click(System.Object sender, System.EventArgs eventArgs)
        {
            ResetTransforms();
            CollectionComplete.Visibility = Visibility.Visible;
            DefaultPanel.Visibility = Visibility.Hidden;
            MagSelection.Visibility = Visibility.Hidden;
            AccSelection.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            AccCollection.Visibility = Visibility.Hidden;
            // Reaching this page marks the accelerometer step complete. The text changes only when
            // the magnetometer step is complete too.
            mCurrentSession.AccCalibration = WPFChart.Session.Status.COMPLETE;
            if (mCurrentSession.SessionComplete())
            {
                CollectionCompleteTextBlock.Text = "Calibration complete... Session complete. To finish data collection save as, otherwise hit home to continue...";
                CollectionCompleteImage.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// On a accelerometer back button click: Resets all the index properties, resets the transformations, and adjusts connector / visibility properties to a back state
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void accCollectionBack_Click(System.Object sender, System.EventArgs eventArgs)
        {
            // Update Index Function (FWD)
            SetFwdZIdx();
            ResetCollectionPane();
            ResetTransforms();
            AccSelection.Visibility = Visibility.Visible;
            DefaultPanel.Visibility = Visibility.Hidden;
            MagCollectionResults.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            MagSelection.Visibility = Visibility.Hidden;
            CollectionComplete.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// On a magnetometer collection redo button click: Resets all the index properties, resets all transformations, resets pages, and adjusts connector / visibility properties to a back state for a REDO in the mag cal procedure that we have  
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void magCollectionResultsRedo_Click(System.Object sender, System.EventArgs eventArgs)
        {
            SetBkwdIdx();
            ResetTransforms();
            ResetCollectionPane();
            ResetMagCalResultsPage();
            canvasOn3D.Visibility = Visibility.Visible;
            MagCollection.Visibility = Visibility.Visible;
            AccSelection.Visibility = Visibility.Hidden;
            MagSelection.Visibility = Visibility.Hidden;
            AccCollection.Visibility = Visibility.Hidden;
            CollectionComplete.Visibility = Visibility.Hidden;
            // The collection is restarted after the live view is shown again, so new samples are
            // plotted onto the cleared view.
            MagCal.RedoCollection();
        }

        /// <summary>
        /// On a magnetometer collection next button: -- Resets all the index properties, resets the transformations, and adjusts connector / visibility properties to a back state 
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void magCollectionResultsNext_Click(System.Object sender, System.EventArgs eventArgs)
        {
            ResetTransforms();
            ResetCollectionPane();
            ResetMagCalResultsPage();
            // ContinueCollection has to run before Succesful is read, because the result is taken
            // from its state.
            MagCal.ContinueCollection();
            // Depending on if its a succesfult calibration, proceed to the final page or go back to pretty much the beginning
            if (MagCal.Succesful)
            {
                CollectionComplete.Visibility = Visibility.Visible;
                DefaultPanel.Visibility = Visibility.Hidden;
                MagSelection.Visibility = Visibility.Hidden;
                AccSelection.Visibility = Visibility.Hidden;
                canvasOn3D.Visibility = Visibility.Hidden;
                AccCollection.Visibility = Visibility.Hidden;
                // The magnetometer step counts as complete only on success. A failed run does not
                // advance the session.
                mCurrentSession.MagCalibration = WPFChart.Session.Status.COMPLETE;
                if (mCurrentSession.SessionComplete())
                {
                    CollectionCompleteTextBlock.Text = "Calibration complete... Session complete. To finish data collection save as, otherwise hit home to continue...";
                    CollectionCompleteImage.Source = new System.Windows.Media.Imaging.BitmapImage(
                        new Uri("pack://application:,,,/WPFChart;component/Resources/check.png"));
                }
                return;
            }
            else
            {
                // On failure the operator goes back to the live 3D view to collect again.
                SetBkwdIdx();
                ResetTransforms();
                canvasOn3D.Visibility = Visibility.Visible;
                MagCollection.Visibility = Visibility.Visible;
                AccSelection.Visibility = Visibility.Hidden;
                MagSelection.Visibility = Visibility.Hidden;
                AccCollection.Visibility = Visibility.Hidden;
                CollectionComplete.Visibility = Visibility.Hidden;
                return;
            }
        }

        /// <summary>
        /// On a calibration previous button click: Resets all indexes, resets pages, sets connector index variables to a back state 
        /// </summary>
        /// <param name="sender">Object that called this function</param>
        /// <param name="e">Arguments from the UI event such as the fact that a button was pressed</param>
        private void calibrationCompletePre_Click(System.Object sender, System.EventArgs eventArgs)
        {
            SetBkwdIdx();
            ResetTransforms();
            // Set Visibilites for the specific animation sequence
            DefaultPanel.Visibility = Visibility.Visible;
            MagSelection.Visibility = Visibility.Hidden;
            AccSelection.Visibility = Visibility.Hidden;
            canvasOn3D.Visibility = Visibility.Hidden;
            MagCollection.Visibility = Visibility.Hidden;
            MagCollectionResults.Visibility = Visibility.Hidden;
            SetSessionInfo();
        }

        /// <summary>
        /// Resets all the collectoion pages and resets the status bar
        /// </summary>
        public void ResetCollectionPane()
        {
            // The error label goes back to "Wait." until a new result is written.
            lblErrorPercent.Text = "Wait.";
            statBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Resets the Mag cal results page. For multiple calibration runs
        /// </summary>
        public void ResetMagCalResultsPage()
        {
            // The result rows are hidden so a later run shows only the rows it fills.
            OutlierTextBlock.Visibility = Visibility.Collapsed;
            OutlierMsgTextBlock.Visibility = Visibility.Collapsed;
            SpreadTextBlock.Visibility = Visibility.Collapsed;
            SpreadMsgTextBlock.Visibility = Visibility.Collapsed;
            InterferenceTextBlock.Visibility = Visibility.Collapsed;
            InterferenceMsgTextBlock.Visibility = Visibility.Collapsed;
            InterferenceImage.Visibility = Visibility.Collapsed;
            OutlierImage.Visibility = Visibility.Collapsed;
            AccuracyImage.Visibility = Visibility.Collapsed;
            SpreadImage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets the status bar with the proper session information
        /// </summary>
        public void SetSessionInfo()
        {
            // The text reads "<done> of <total> tasks completed...", using the session's own
            // counts.
            StatusBarText.Text =
             mCurrentSession.SessionStatus().ToString() + " of " +
             mCurrentSession.SessionCount().ToString() + " tasks completed...";
            statBar.Visibility = Visibility.Visible;
            // The progress bar is hidden while the session summary is shown.
            ProgressBarMain.Visibility = Visibility.Hidden;
        }
        #endregion

        #region Index / Transforms / Visibility Functions
        // Resets all of the control tansforms back to 0
        public void ResetTransforms()
        {

            // The storyboards slide pages by animating TranslateTransform.X by ±800. New zero
            // transforms put every page back at its resting spot before the next page is shown.
            DefaultPanel.RenderTransform = new TranslateTransform(0, 0);
            MagSelection.RenderTransform = new TranslateTransform(0, 0);
            AccSelection.RenderTransform = new TranslateTransform(0, 0);
            MagCollection.RenderTransform = new TranslateTransform(0, 0);
            AccCollection.RenderTransform = new TranslateTransform(0, 0);
            CollectionComplete.RenderTransform = new TranslateTransform(0, 0);
            MagCollectionResults.RenderTransform = new TranslateTransform(0, 0);
            canvasOn3D.RenderTransform = new TranslateTransform(0, 0);
    }

        /// Sets up the Z-indexes forwards -- FORWARD
        public void SetFwdZIdx()
        {
            // Forward order stacks the pages from the home panel (6) down to the completion page
            // (0). canvasOn3D stays at 3 in both orders.
            Panel.SetZIndex(DefaultPanel, 6);
            Panel.SetZIndex(MagSelection, 5);
            Panel.SetZIndex(AccSelection, 4);
            Panel.SetZIndex(canvasOn3D, 3);
            Panel.SetZIndex(AccCollection, 2);
            Panel.SetZIndex(MagCollectionResults, 1);
            Panel.SetZIndex(CollectionComplete, 0);
        }

        // Sets up the index orientations backwards -- BACKWARDS
        public void SetBkwdIdx()
        {
            // Backward order is the reverse, so the later pages sit above the home panel.
            Panel.SetZIndex(DefaultPanel, 0);
            Panel.SetZIndex(MagSelection, 1);
            Panel.SetZIndex(AccSelection, 2);
            Panel.SetZIndex(canvasOn3D, 3);
            Panel.SetZIndex(AccCollection, 4);
            Panel.SetZIndex(MagCollectionResults, 5);
            Panel.SetZIndex(CollectionComplete, 6);
        }
        #endregion
    }
}
