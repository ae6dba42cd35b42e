/*
 * One-dimensional Kalman filter that pulls a running estimate toward each new measurement. Q, R
 * and P are copied into a KalmanState at construction, and Update works only on that state, so
 * changing the properties afterwards has no effect.
 */
namespace VELLATIA.BL.Classes
{
    public class KalmanSmoother
    {
        private KalmanState _state;

        public double Q { get; set; }
        public double R { get; set; }
        public double P { get; set; }

        public KalmanSmoother(double _initalValue)
        {
            Q = 0.18;
            R = 1.8;
            P = 1.0f;
            Initalize(_initalValue);
        }

        public KalmanSmoother(double _initalValue, double q, double r, double p)
        {
            Q = q;
            R = r;
            P = p;
            Initalize(_initalValue);
        }

        /// <summary>
        /// The predict step adds q to p, and the gain k weighs the measurement against the
        /// estimate. With the defaults and an initial value of 0, a measurement of 10 gives p =
        /// 1.18, k ≈ 0.396, x ≈ 3.96, and then p ≈ 0.713.
        /// </summary>
        public double Update(double measurement)
        {
            _state.p = _state.p + _state.q;
            _state.k = _state.p / (_state.p + _state.r);
            _state.x = _state.x + _state.k * (measurement - _state.x);
            _state.p = (1 - _state.k) * _state.p;
            return _state.x;
        }

        private void Initalize(double intial_value)
        {
            _state = new KalmanState();

            _state.q = Q;
            _state.r = R;
            _state.p = P;
            _state.x = intial_value;
        }
    }

    internal class KalmanState
    {
        public double q; //process noise covariance
        public double r; //measurement noise covariance
        public double x; //value
        public double p; //estimation error covariance
        public double k; //kalman gain
    }
}
