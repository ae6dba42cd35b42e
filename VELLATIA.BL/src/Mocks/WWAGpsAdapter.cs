/*
 * Simulates a GPS receiver by replaying a fixed loop of latitude and longitude points on a timer,
 * behind the IGpsAdapter interface. The constructor builds the route and takes a timer from the
 * factory. Start sets the timer to 800 ms and hooks the tick handler, and Stop halts the timer.
 * Each tick takes the next route point, adds a small random offset, moves a speed value up or down
 * between randomly drawn limits, and publishes a new GpsData through the GpsData property, which
 * raises PropertyChanged. The route position and the speed are kept across Stop and Start, so
 * playback resumes where it paused.
 */
using VELLATIA.Adapters;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using System;
using System.Collections.Generic;

namespace VELLATIA.BL.Mocks
{
    /// <summary>
    /// Stands in for a real receiver: no device is opened, IsLocationServiceTurnedOn always reports
    /// true, and Start either returns true or throws.
    /// </summary>
    public class WWAGpsAdapter : IGpsAdapter
    {
        /// <summary>
        /// Supplies the position offsets and both speed limits drawn on each tick; the speed
        /// increment comes from the separate _random instance.
        /// </summary>
        private Random _rand;
        /// <summary>
        /// Backing field for GpsData. The constructor sets it to an empty GpsData, so readers see
        /// that placeholder, not the first route point, until the first tick publishes a fix.
        /// </summary>
        private GpsData _gpsData;
        /// <summary>
        /// Timer supplied by the factory in the constructor; it is only configured and started by
        /// Start.
        /// </summary>
        private IDispacherTimerAdapter _timer;
        /// <summary>
        /// Position of the next route entry to read. It starts at the default 0, the constructor
        /// consumes entry 0, so the first tick reads entry 1; the tick wraps it back to 0 after the
        /// last entry.
        /// </summary>
        private int index;
        /// <summary>
        /// Used only to draw the speed increment in the tick handler.
        /// </summary>
        private Random _random;
        /// <summary>
        /// Playback route: each inner list holds latitude at [0] and longitude at [1]. It is filled
        /// once in the constructor and afterwards only read by index.
        /// </summary>
        private List<List<double>> _wwaRoute;
        /// <summary>
        /// Last published latitude and longitude, overwritten on every tick from the route point
        /// plus a random offset; they are read only while building the new GpsData.
        /// </summary>
        private double _lat;
        private double _lon;
        /// <summary>
        /// Current simulated speed, carried from tick to tick; it starts at the default 0, so the
        /// first ticks accelerate.
        /// </summary>
        private double _spd;
        /// <summary>
        /// Direction of speed change, +1 while climbing and -1 while falling; it flips only when
        /// the speed is found outside a limit drawn on that tick.
        /// </summary>
        private int _spdDir;

        /// <summary>
        /// Getter returns the latest published fix. The setter stores the value and notifies only
        /// when the current value is not null and the new value differs by !=, so assigning the
        /// same instance again raises nothing. The tick handler always passes a freshly created
        /// object, so each tick raises PropertyChanged once.
        /// </summary>
        public GpsData GpsData
        {
            get { return _gpsData; }
            set
            {
                if (_gpsData != null && value != _gpsData)
                {
                    _gpsData = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The factory is used only to obtain the timer; no ticks run until Start is called.
        /// </summary>
        public WWAGpsAdapter(IInstanceFactory factory)
        {
            _rand = new Random();
            _gpsData = new GpsData();

            _random = new Random();

            // The 296 entries below are replayed in this order, one per tick, looping from the
            // last back to the first. Any entry added here needs at least two elements, because
            // the code reads [0] and [1] without checking.
            _wwaRoute = new List<List<double>>();
            _wwaRoute.Add(new List<double>() {52.19983, 20.93807});
            _wwaRoute.Add(new List<double>() {52.19997, 20.93807});
            _wwaRoute.Add(new List<double>() {52.20015, 20.93805});
            _wwaRoute.Add(new List<double>() {52.20033, 20.93799});
            _wwaRoute.Add(new List<double>() {52.20048, 20.93792});
            _wwaRoute.Add(new List<double>() {52.20062, 20.93784});
            _wwaRoute.Add(new List<double>() {52.20077, 20.93782});
            _wwaRoute.Add(new List<double>() {52.20092, 20.93778});
            _wwaRoute.Add(new List<double>() {52.20095, 20.93773});
            _wwaRoute.Add(new List<double>() {52.20096, 20.93767});
            _wwaRoute.Add(new List<double>() {52.20095, 20.93759});
            _wwaRoute.Add(new List<double>() {52.20097, 20.93747});
            _wwaRoute.Add(new List<double>() {52.201, 20.93726});
            _wwaRoute.Add(new List<double>() {52.20105, 20.93701});
            _wwaRoute.Add(new List<double>() {52.20112, 20.93682});
            _wwaRoute.Add(new List<double>() {52.20117, 20.9367});
            _wwaRoute.Add(new List<double>() {52.20122, 20.93653});
            _wwaRoute.Add(new List<double>() {52.20127, 20.9364});
            _wwaRoute.Add(new List<double>() {52.20132, 20.93624});
            _wwaRoute.Add(new List<double>() {52.20138, 20.93608});
            _wwaRoute.Add(new List<double>() {52.20142, 20.93587});
            _wwaRoute.Add(new List<double>() {52.20146, 20.93564});
            _wwaRoute.Add(new List<double>() {52.20149, 20.9354});
            _wwaRoute.Add(new List<double>() {52.20154, 20.93513});
            _wwaRoute.Add(new List<double>() {52.20158, 20.93492});
            _wwaRoute.Add(new List<double>() {52.20169, 20.93459});
            _wwaRoute.Add(new List<double>() {52.20174, 20.93429});
            _wwaRoute.Add(new List<double>() {52.20181, 20.93396});
            _wwaRoute.Add(new List<double>() {52.20191, 20.93356});
            _wwaRoute.Add(new List<double>() {52.202, 20.93313});
            _wwaRoute.Add(new List<double>() {52.20209, 20.93269});
            _wwaRoute.Add(new List<double>() {52.20219, 20.93223});
            _wwaRoute.Add(new List<double>() {52.20223, 20.93209});
            _wwaRoute.Add(new List<double>() {52.20229, 20.93186});
            _wwaRoute.Add(new List<double>() {52.20234, 20.9316});
            _wwaRoute.Add(new List<double>() {52.20238, 20.93129});
            _wwaRoute.Add(new List<double>() {52.20243, 20.93099});
            _wwaRoute.Add(new List<double>() {52.20251, 20.93058});
            _wwaRoute.Add(new List<double>() {52.20261, 20.93019});
            _wwaRoute.Add(new List<double>() {52.20269, 20.92986});
            _wwaRoute.Add(new List<double>() {52.20273, 20.9296});
            _wwaRoute.Add(new List<double>() {52.2028, 20.92921});
            _wwaRoute.Add(new List<double>() {52.20289, 20.92878});
            _wwaRoute.Add(new List<double>() {52.20296, 20.92847});
            _wwaRoute.Add(new List<double>() {52.20304, 20.92815});
            _wwaRoute.Add(new List<double>() {52.20305, 20.92803});
            _wwaRoute.Add(new List<double>() {52.20309, 20.92788});
            _wwaRoute.Add(new List<double>() {52.20312, 20.92775});
            _wwaRoute.Add(new List<double>() {52.20313, 20.92766});
            _wwaRoute.Add(new List<double>() {52.2031, 20.9276});
            _wwaRoute.Add(new List<double>() {52.20308, 20.92759});
            _wwaRoute.Add(new List<double>() {52.20302, 20.92757});
            _wwaRoute.Add(new List<double>() {52.20294, 20.92753});
            _wwaRoute.Add(new List<double>() {52.20288, 20.9275});
            _wwaRoute.Add(new List<double>() {52.2028, 20.92744});
            _wwaRoute.Add(new List<double>() {52.20274, 20.92742});
            _wwaRoute.Add(new List<double>() {52.20267, 20.92738});
            _wwaRoute.Add(new List<double>() {52.20258, 20.92732});
            _wwaRoute.Add(new List<double>() {52.2025, 20.92726});
            _wwaRoute.Add(new List<double>() {52.20239, 20.92721});
            _wwaRoute.Add(new List<double>() {52.20228, 20.92714});
            _wwaRoute.Add(new List<double>() {52.20217, 20.92709});
            _wwaRoute.Add(new List<double>() {52.20207, 20.92703});
            _wwaRoute.Add(new List<double>() {52.20196, 20.92696});
            _wwaRoute.Add(new List<double>() {52.20185, 20.9269});
            _wwaRoute.Add(new List<double>() {52.20174, 20.92683});
            _wwaRoute.Add(new List<double>() {52.20162, 20.92677});
            _wwaRoute.Add(new List<double>() {52.20151, 20.9267});
            _wwaRoute.Add(new List<double>() {52.20138, 20.92664});
            _wwaRoute.Add(new List<double>() {52.20126, 20.92657});
            _wwaRoute.Add(new List<double>() {52.20114, 20.92649});
            _wwaRoute.Add(new List<double>() {52.20103, 20.92642});
            _wwaRoute.Add(new List<double>() {52.20091, 20.92636});
            _wwaRoute.Add(new List<double>() {52.20082, 20.92631});
            _wwaRoute.Add(new List<double>() {52.20074, 20.92627});
            _wwaRoute.Add(new List<double>() {52.20066, 20.92622});
            _wwaRoute.Add(new List<double>() {52.20059, 20.92618});
            _wwaRoute.Add(new List<double>() {52.20051, 20.92613});
            _wwaRoute.Add(new List<double>() {52.20042, 20.92608});
            _wwaRoute.Add(new List<double>() {52.20033, 20.92603});
            _wwaRoute.Add(new List<double>() {52.20024, 20.92598});
            _wwaRoute.Add(new List<double>() {52.20015, 20.92592});
            _wwaRoute.Add(new List<double>() {52.20006, 20.92587});
            _wwaRoute.Add(new List<double>() {52.19996, 20.92582});
            _wwaRoute.Add(new List<double>() {52.19985, 20.92576});
            _wwaRoute.Add(new List<double>() {52.19975, 20.9257});
            _wwaRoute.Add(new List<double>() {52.19965, 20.92565});
            _wwaRoute.Add(new List<double>() {52.19955, 20.92559});
            _wwaRoute.Add(new List<double>() {52.19945, 20.92554});
            _wwaRoute.Add(new List<double>() {52.19935, 20.92548});
            _wwaRoute.Add(new List<double>() {52.19925, 20.92542});
            _wwaRoute.Add(new List<double>() {52.19915, 20.92537});
            _wwaRoute.Add(new List<double>() {52.19905, 20.92531});
            _wwaRoute.Add(new List<double>() {52.19895, 20.92525});
            _wwaRoute.Add(new List<double>() {52.19885, 20.9252});
            _wwaRoute.Add(new List<double>() {52.19875, 20.92514});
            _wwaRoute.Add(new List<double>() {52.19865, 20.92508});
            _wwaRoute.Add(new List<double>() {52.19858, 20.92506});
            _wwaRoute.Add(new List<double>() {52.19851, 20.92502});
            _wwaRoute.Add(new List<double>() {52.19846, 20.92498});
            _wwaRoute.Add(new List<double>() {52.1984, 20.92494});
            _wwaRoute.Add(new List<double>() {52.19833, 20.9249});
            _wwaRoute.Add(new List<double>() {52.19827, 20.92486});
            _wwaRoute.Add(new List<double>() {52.1982, 20.92482});
            _wwaRoute.Add(new List<double>() {52.19812, 20.92478});
            _wwaRoute.Add(new List<double>() {52.19803, 20.92473});
            _wwaRoute.Add(new List<double>() {52.19794, 20.92468});
            _wwaRoute.Add(new List<double>() {52.19786, 20.92463});
            _wwaRoute.Add(new List<double>() {52.19777, 20.92459});
            _wwaRoute.Add(new List<double>() {52.19768, 20.92454});
            _wwaRoute.Add(new List<double>() {52.19759, 20.92449});
            _wwaRoute.Add(new List<double>() {52.19754, 20.92443});
            _wwaRoute.Add(new List<double>() {52.19749, 20.9244});
            _wwaRoute.Add(new List<double>() {52.19743, 20.92437});
            _wwaRoute.Add(new List<double>() {52.19737, 20.92433});
            _wwaRoute.Add(new List<double>() {52.1973, 20.9243});
            _wwaRoute.Add(new List<double>() {52.19723, 20.92425});
            _wwaRoute.Add(new List<double>() {52.19713, 20.9242});
            _wwaRoute.Add(new List<double>() {52.19705, 20.92413});
            _wwaRoute.Add(new List<double>() {52.19702, 20.92409});
            _wwaRoute.Add(new List<double>() {52.19704, 20.92403});
            _wwaRoute.Add(new List<double>() {52.19707, 20.92394});
            _wwaRoute.Add(new List<double>() {52.19708, 20.92383});
            _wwaRoute.Add(new List<double>() {52.19705, 20.92375});
            _wwaRoute.Add(new List<double>() {52.19701, 20.92367});
            _wwaRoute.Add(new List<double>() {52.19695, 20.92366});
            _wwaRoute.Add(new List<double>() {52.19689, 20.92367});
            _wwaRoute.Add(new List<double>() {52.19685, 20.92371});
            _wwaRoute.Add(new List<double>() {52.19683, 20.92377});
            _wwaRoute.Add(new List<double>() {52.19681, 20.92384});
            _wwaRoute.Add(new List<double>() {52.19681, 20.92393});
            _wwaRoute.Add(new List<double>() {52.19682, 20.92402});
            _wwaRoute.Add(new List<double>() {52.19685, 20.92408});
            _wwaRoute.Add(new List<double>() {52.19687, 20.92416});
            _wwaRoute.Add(new List<double>() {52.19685, 20.92425});
            _wwaRoute.Add(new List<double>() {52.19683, 20.92436});
            _wwaRoute.Add(new List<double>() {52.1968, 20.92449});
            _wwaRoute.Add(new List<double>() {52.19675, 20.92459});
            _wwaRoute.Add(new List<double>() {52.19668, 20.92471});
            _wwaRoute.Add(new List<double>() {52.19661, 20.92484});
            _wwaRoute.Add(new List<double>() {52.19657, 20.92484});
            _wwaRoute.Add(new List<double>() {52.19651, 20.9249});
            _wwaRoute.Add(new List<double>() {52.19647, 20.92497});
            _wwaRoute.Add(new List<double>() {52.19643, 20.92507});
            _wwaRoute.Add(new List<double>() {52.19639, 20.92519});
            _wwaRoute.Add(new List<double>() {52.19634, 20.92529});
            _wwaRoute.Add(new List<double>() {52.1963, 20.9254});
            _wwaRoute.Add(new List<double>() {52.19627, 20.9255});
            _wwaRoute.Add(new List<double>() {52.19625, 20.92558});
            _wwaRoute.Add(new List<double>() {52.19623, 20.92566});
            _wwaRoute.Add(new List<double>() {52.1962, 20.92574});
            _wwaRoute.Add(new List<double>() {52.19619, 20.9258});
            _wwaRoute.Add(new List<double>() {52.19617, 20.92591});
            _wwaRoute.Add(new List<double>() {52.19615, 20.92599});
            _wwaRoute.Add(new List<double>() {52.19612, 20.92607});
            _wwaRoute.Add(new List<double>() {52.19609, 20.92615});
            _wwaRoute.Add(new List<double>() {52.19607, 20.92624});
            _wwaRoute.Add(new List<double>() {52.19604, 20.92633});
            _wwaRoute.Add(new List<double>() {52.19602, 20.92641});
            _wwaRoute.Add(new List<double>() {52.19601, 20.92646});
            _wwaRoute.Add(new List<double>() {52.196, 20.92651});
            _wwaRoute.Add(new List<double>() {52.19598, 20.92658});
            _wwaRoute.Add(new List<double>() {52.19597, 20.92664});
            _wwaRoute.Add(new List<double>() {52.19595, 20.92671});
            _wwaRoute.Add(new List<double>() {52.19594, 20.92675});
            _wwaRoute.Add(new List<double>() {52.19593, 20.92679});
            _wwaRoute.Add(new List<double>() {52.19592, 20.92683});
            _wwaRoute.Add(new List<double>() {52.19591, 20.92687});
            _wwaRoute.Add(new List<double>() {52.1959, 20.92691});
            _wwaRoute.Add(new List<double>() {52.19589, 20.92695});
            _wwaRoute.Add(new List<double>() {52.19587, 20.927});
            _wwaRoute.Add(new List<double>() {52.19586, 20.92704});
            _wwaRoute.Add(new List<double>() {52.19585, 20.92709});
            _wwaRoute.Add(new List<double>() {52.19583, 20.92714});
            _wwaRoute.Add(new List<double>() {52.19582, 20.9272});
            _wwaRoute.Add(new List<double>() {52.19581, 20.92725});
            _wwaRoute.Add(new List<double>() {52.19579, 20.9273});
            _wwaRoute.Add(new List<double>() {52.19579, 20.92735});
            _wwaRoute.Add(new List<double>() {52.19578, 20.92738});
            _wwaRoute.Add(new List<double>() {52.19578, 20.92742});
            _wwaRoute.Add(new List<double>() {52.19577, 20.92745});
            _wwaRoute.Add(new List<double>() {52.19577, 20.9275});
            _wwaRoute.Add(new List<double>() {52.19576, 20.92754});
            _wwaRoute.Add(new List<double>() {52.19575, 20.92759});
            _wwaRoute.Add(new List<double>() {52.19575, 20.92763});
            _wwaRoute.Add(new List<double>() {52.19574, 20.92768});
            _wwaRoute.Add(new List<double>() {52.19573, 20.92772});
            _wwaRoute.Add(new List<double>() {52.19573, 20.92777});
            _wwaRoute.Add(new List<double>() {52.19572, 20.92781});
            _wwaRoute.Add(new List<double>() {52.19571, 20.92786});
            _wwaRoute.Add(new List<double>() {52.1957, 20.92791});
            _wwaRoute.Add(new List<double>() {52.1957, 20.92796});
            _wwaRoute.Add(new List<double>() {52.19569, 20.928});
            _wwaRoute.Add(new List<double>() {52.19568, 20.92809});
            _wwaRoute.Add(new List<double>() {52.19566, 20.92817});
            _wwaRoute.Add(new List<double>() {52.19566, 20.92824});
            _wwaRoute.Add(new List<double>() {52.19565, 20.9283});
            _wwaRoute.Add(new List<double>() {52.19564, 20.92836});
            _wwaRoute.Add(new List<double>() {52.19563, 20.92843});
            _wwaRoute.Add(new List<double>() {52.19562, 20.9285});
            _wwaRoute.Add(new List<double>() {52.19562, 20.92858});
            _wwaRoute.Add(new List<double>() {52.19561, 20.92865});
            _wwaRoute.Add(new List<double>() {52.1956, 20.92873});
            _wwaRoute.Add(new List<double>() {52.19559, 20.9288});
            _wwaRoute.Add(new List<double>() {52.19559, 20.92884});
            _wwaRoute.Add(new List<double>() {52.19558, 20.92889});
            _wwaRoute.Add(new List<double>() {52.19558, 20.92894});
            _wwaRoute.Add(new List<double>() {52.19557, 20.92898});
            _wwaRoute.Add(new List<double>() {52.19557, 20.92903});
            _wwaRoute.Add(new List<double>() {52.19556, 20.92908});
            _wwaRoute.Add(new List<double>() {52.19556, 20.92913});
            _wwaRoute.Add(new List<double>() {52.19555, 20.92917});
            _wwaRoute.Add(new List<double>() {52.19555, 20.92922});
            _wwaRoute.Add(new List<double>() {52.19555, 20.92927});
            _wwaRoute.Add(new List<double>() {52.19553, 20.92934});
            _wwaRoute.Add(new List<double>() {52.19553, 20.92942});
            _wwaRoute.Add(new List<double>() {52.19552, 20.92949});
            _wwaRoute.Add(new List<double>() {52.19551, 20.92953});
            _wwaRoute.Add(new List<double>() {52.19551, 20.92961});
            _wwaRoute.Add(new List<double>() {52.1955, 20.9297});
            _wwaRoute.Add(new List<double>() {52.19549, 20.92979});
            _wwaRoute.Add(new List<double>() {52.19548, 20.92988});
            _wwaRoute.Add(new List<double>() {52.19547, 20.92997});
            _wwaRoute.Add(new List<double>() {52.19546, 20.93006});
            _wwaRoute.Add(new List<double>() {52.19546, 20.93015});
            _wwaRoute.Add(new List<double>() {52.19545, 20.93025});
            _wwaRoute.Add(new List<double>() {52.19544, 20.93034});
            _wwaRoute.Add(new List<double>() {52.19543, 20.93043});
            _wwaRoute.Add(new List<double>() {52.19542, 20.93052});
            _wwaRoute.Add(new List<double>() {52.19541, 20.93062});
            _wwaRoute.Add(new List<double>() {52.1954, 20.93068});
            _wwaRoute.Add(new List<double>() {52.1954, 20.93075});
            _wwaRoute.Add(new List<double>() {52.19539, 20.93083});
            _wwaRoute.Add(new List<double>() {52.19538, 20.93092});
            _wwaRoute.Add(new List<double>() {52.19537, 20.93102});
            _wwaRoute.Add(new List<double>() {52.19536, 20.93111});
            _wwaRoute.Add(new List<double>() {52.19534, 20.93121});
            _wwaRoute.Add(new List<double>() {52.19533, 20.9313});
            _wwaRoute.Add(new List<double>() {52.19532, 20.93136});
            _wwaRoute.Add(new List<double>() {52.19531, 20.93142});
            _wwaRoute.Add(new List<double>() {52.1953, 20.93147});
            _wwaRoute.Add(new List<double>() {52.19528, 20.93154});
            _wwaRoute.Add(new List<double>() {52.19527, 20.93161});
            _wwaRoute.Add(new List<double>() {52.19526, 20.93169});
            _wwaRoute.Add(new List<double>() {52.19525, 20.93176});
            _wwaRoute.Add(new List<double>() {52.19523, 20.93184});
            _wwaRoute.Add(new List<double>() {52.19522, 20.93192});
            _wwaRoute.Add(new List<double>() {52.19521, 20.93201});
            _wwaRoute.Add(new List<double>() {52.19519, 20.93209});
            _wwaRoute.Add(new List<double>() {52.19518, 20.93216});
            _wwaRoute.Add(new List<double>() {52.19517, 20.93223});
            _wwaRoute.Add(new List<double>() {52.19515, 20.93228});
            _wwaRoute.Add(new List<double>() {52.19514, 20.93233});
            _wwaRoute.Add(new List<double>() {52.19513, 20.93241});
            _wwaRoute.Add(new List<double>() {52.19512, 20.93248});
            _wwaRoute.Add(new List<double>() {52.19511, 20.93256});
            _wwaRoute.Add(new List<double>() {52.19509, 20.93264});
            _wwaRoute.Add(new List<double>() {52.19507, 20.93271});
            _wwaRoute.Add(new List<double>() {52.19506, 20.93278});
            _wwaRoute.Add(new List<double>() {52.19505, 20.93285});
            _wwaRoute.Add(new List<double>() {52.19503, 20.93295});
            _wwaRoute.Add(new List<double>() {52.19502, 20.93304});
            _wwaRoute.Add(new List<double>() {52.19499, 20.93313});
            _wwaRoute.Add(new List<double>() {52.19497, 20.93323});
            _wwaRoute.Add(new List<double>() {52.19494, 20.93334});
            _wwaRoute.Add(new List<double>() {52.19491, 20.93346});
            _wwaRoute.Add(new List<double>() {52.19489, 20.93357});
            _wwaRoute.Add(new List<double>() {52.19487, 20.93368});
            _wwaRoute.Add(new List<double>() {52.19484, 20.93376});
            _wwaRoute.Add(new List<double>() {52.19482, 20.93384});
            _wwaRoute.Add(new List<double>() {52.19481, 20.93393});
            _wwaRoute.Add(new List<double>() {52.19479, 20.93403});
            _wwaRoute.Add(new List<double>() {52.19476, 20.93413});
            _wwaRoute.Add(new List<double>() {52.19474, 20.93423});
            _wwaRoute.Add(new List<double>() {52.19472, 20.93432});
            _wwaRoute.Add(new List<double>() {52.19471, 20.93437});
            _wwaRoute.Add(new List<double>() {52.19469, 20.93445});
            _wwaRoute.Add(new List<double>() {52.19467, 20.93455});
            _wwaRoute.Add(new List<double>() {52.19464, 20.93464});
            _wwaRoute.Add(new List<double>() {52.19462, 20.93473});
            _wwaRoute.Add(new List<double>() {52.1946, 20.93483});
            _wwaRoute.Add(new List<double>() {52.19458, 20.93492});
            _wwaRoute.Add(new List<double>() {52.19456, 20.93502});
            _wwaRoute.Add(new List<double>() {52.19454, 20.93511});
            _wwaRoute.Add(new List<double>() {52.19452, 20.93521});
            _wwaRoute.Add(new List<double>() {52.1945, 20.93533});
            _wwaRoute.Add(new List<double>() {52.19448, 20.93544});
            _wwaRoute.Add(new List<double>() {52.19446, 20.93556});
            _wwaRoute.Add(new List<double>() {52.19444, 20.93568});
            _wwaRoute.Add(new List<double>() {52.19442, 20.93579});
            _wwaRoute.Add(new List<double>() {52.19441, 20.93583});
            _wwaRoute.Add(new List<double>() {52.1944, 20.93592});
            _wwaRoute.Add(new List<double>() {52.19438, 20.93602});
            _wwaRoute.Add(new List<double>() {52.19437, 20.93611});
            _wwaRoute.Add(new List<double>() {52.19435, 20.93621});
            _wwaRoute.Add(new List<double>() {52.19433, 20.93631});

            // Sets the initial direction to climbing. The first tick would force +1 anyway, since
            // a speed of 0 is below every lower limit drawn from 1 to 14.
            _spdDir = 1;

            // The timer is only obtained here; its interval and handler are set in Start, so
            // creating the adapter produces no ticks.
            _timer = factory.GetDispatcherTimer();
            
            // Reads entry 0 and advances index to 1. The coordinates are stored without any offset
            // and are not published: GpsData still holds the empty object until the first tick.
            var point = _wwaRoute[index++];
            _lat = point[0];
            _lon = point[1];
        }

        /// <summary>
        /// Does no work and does not stop the timer; Stop is what halts the ticks.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Returns true when the timer starts. Any exception is logged and rethrown, so a caller
        /// never receives false from this method.
        /// </summary>
        public bool Start()
        {
            try
            {
                // One route point is consumed per tick, so a full pass over the 296 points takes
                // about 296 × 0.8 = 236.8 seconds.
                _timer.Interval = TimeSpan.FromMilliseconds(800);
                // Removing the handler before adding it keeps exactly one subscription when Start
                // is called more than once; removing a handler that is not attached does nothing.
                // Without this, each extra Start would double the ticks.
                _timer.Tick -= _timer_Tick;
                _timer.Tick += _timer_Tick;
                _timer.Start();

                // The returned flag is discarded, and StandardStart changes nothing, so this call
                // does not affect what Start returns.
                StandardStart();

                return true;
            }
            catch (Exception ex)
            {
                // Logs the failure with a tag naming the method, then rethrows with throw; so the
                // caller receives the original exception and stack trace.
                VELLATIA.BL.Static.StaticClasses.Logger.Append("[GpsAdapter:Start] raised", ex);
                throw;
            }
        }

        /// <summary>
        /// Halts the timer but leaves the handler attached and keeps index, the speed and its
        /// direction, so the next Start continues from the same route position and speed.
        /// </summary>
        public void Stop()
        {
            _timer.Stop();
            StandardStop();
        }

        /// <summary>
        /// Always true, so callers never take a location-service-off path with this adapter.
        /// </summary>
        public bool IsLocationServiceTurnedOn()
        {
            return true;
        }

        /// <summary>
        /// Raised through NotifyPropertyChanged whenever the GpsData setter accepts a new value; as
        /// a plain EventHandler it carries no property name, so subscribers read GpsData to get the
        /// new fix.
        /// </summary>
        public event EventHandler PropertyChanged;

        /// <summary>
        /// Returns the global SimulationMode flag and modifies no state.
        /// </summary>
        private bool StandardStart()
        {
            if (VELLATIA.BL.Static.Resources.Flags.SimulationMode) return true;
            return false;
        }

        /// <summary>
        /// Stop calls this, but it does no work.
        /// </summary>
        private void StandardStop()
        {
        }
        
        /// <summary>
        /// Produces one simulated fix per timer tick: next route point, random offset, speed
        /// update, then publication through the GpsData property.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            List<double> point = null;

            // The range check comes before the read: when index has reached the route count it is
            // reset to 0, which keeps the read in range and makes the route loop.
            if (index >= _wwaRoute.Count) index = 0;
            point = _wwaRoute[index++];

            double latitudeJitter = 0;  
            double longitudeJitter = 0;
  		
            // NextDouble returns a value in [0, 1); dividing by 1e4 gives [0, 0.0001), and
            // subtracting 0.00005 centres it to [-0.00005, 0.00005). For example 0.8 gives 0.00008
            // - 0.00005 = 0.00003. The offset is applied to the route point itself, so offsets
            // never build up from tick to tick.
            latitudeJitter = _rand.NextDouble() /1e4-5e-5;
            longitudeJitter = _rand.NextDouble() /1e4-5e-5;
  
            _lat = point[0]+latitudeJitter;
            _lon = point[1]+longitudeJitter;


            double speedDelta = 0;
            // Increment in [0, 1.75); its sign comes from _spdDir below.
            speedDelta = _random.NextDouble() * 1.75;

            // Both limits are drawn again on each tick: Next(1, 15) gives an integer from 1 to 14
            // and Next(19, 42) one from 19 to 41, because the upper bound is exclusive. Below the
            // lower limit the speed climbs, above the upper limit it falls, and in between it
            // keeps its direction. For example, a climbing speed of 20 with draws 9 and 25 stays
            // at +1.
            if (_spd < _rand.Next(1, 15))
            {
                _spdDir = 1;
            }
            else if (_spd > _rand.Next(19, 42))
            {
                _spdDir = -1;
            }

            // Because the limits are checked before the increment is applied, the speed can pass a
            // limit by one step. A falling speed is still at least 1 when checked, so it ends
            // above 1 - 1.75 = -0.75. A rising speed is at most 41 when checked, so it ends below
            // 42.75. For example, 20 + 1.2 gives 21.2.
            _spd += speedDelta*_spdDir;

            // Only position and speed vary from fix to fix; Heading is always 0, Accuracy 4 and
            // IsUnknown false.
            var loc = new GpsData
            {
                Latitude = _lat,
                Longitude = _lon,
                IsUnknown = false,
                Heading = 0,
                Speed = _spd,
                Accuracy = 4,
            };

            // Assigned through the property rather than the field so that the setter's change
            // check passes for the new instance and PropertyChanged is raised.
            GpsData = loc;
        }

        /// <summary>
        /// Raises the event with a null sender and EventArgs.Empty, and does nothing when there are
        /// no subscribers. Handlers must read GpsData for the values.
        /// </summary>
        private void NotifyPropertyChanged()
        {
            if (PropertyChanged != null) PropertyChanged(null, EventArgs.Empty);
        }
    }
}
