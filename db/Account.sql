-- Account: users, shops, check-ins, minutes, coins, coupons, donations, reviews and boards.
-- MariaDB; procedure parameters carry the p_ prefix that the SQL Server stand-in adds to the names
-- SqlClient sends. Result codes: 1 for success, else EnumMgr.ErrorCode. Lists page by ten rows,
-- @page counting from 1.

-- u_status: 0 device (temporary) user, 1 member, 2 leave requested, 3 left, 4 blocked, 5 held
CREATE TABLE Userinfo (
    u_idx              INT AUTO_INCREMENT PRIMARY KEY,
    phone              VARCHAR(20),
    pwd                CHAR(64),
    email              VARCHAR(100),
    birth_Year         VARCHAR(4),
    birth_Month        VARCHAR(2),
    birth_Day          VARCHAR(2),
    sex                VARCHAR(1),
    addr               VARCHAR(200),
    device_id          VARCHAR(200),
    app_id             VARCHAR(500),
    os_type            VARCHAR(20),
    u_status           INT NOT NULL DEFAULT 1,
    min                INT NOT NULL DEFAULT 0,
    coin               INT NOT NULL DEFAULT 0,
    isNotice           CHAR(1) NOT NULL DEFAULT 'Y',
    isPush             CHAR(1) NOT NULL DEFAULT 'Y',
    isAutoExchangeCoin CHAR(1) NOT NULL DEFAULT 'N',
    isAutoCheckin      CHAR(1) NOT NULL DEFAULT 'Y',
    regdate            DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    DeleteRequestDate  DATETIME,
    DeleteCompleteDate DATETIME
);

-- confirm_yn: N sent, Y confirmed, U used for a temporary password
CREATE TABLE Auth (
    auth_idx   INT AUTO_INCREMENT PRIMARY KEY,
    auth_type  INT NOT NULL,
    auth_phone VARCHAR(20) NOT NULL,
    auth_num   VARCHAR(10) NOT NULL,
    fail_count INT NOT NULL DEFAULT 0,
    confirm_yn CHAR(1) NOT NULL DEFAULT 'N',
    regdate    DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE ZipCode (
    zip_idx INT AUTO_INCREMENT PRIMARY KEY,
    zipcode VARCHAR(7) NOT NULL,
    si      VARCHAR(50) NOT NULL,
    gu      VARCHAR(50) NOT NULL,
    dong    VARCHAR(50) NOT NULL
);

-- shop_status: Y open, N closed; coin_rate: minutes for one coin
CREATE TABLE Shopinfo (
    shop_idx      INT PRIMARY KEY,
    shop_name     VARCHAR(100) NOT NULL,
    shop_category VARCHAR(20) NOT NULL,
    shop_type     VARCHAR(20) NOT NULL,
    shop_password VARCHAR(20) NOT NULL,
    coin_rate     INT NOT NULL,
    shop_status   CHAR(1) NOT NULL DEFAULT 'Y',
    latitude      DOUBLE NOT NULL,
    longitude     DOUBLE NOT NULL,
    addr          VARCHAR(200),
    tel           VARCHAR(20),
    shop_logo     VARCHAR(200),
    shop_desc     VARCHAR(1000)
);

CREATE TABLE Beacon (
    beacon_uuid VARCHAR(50) NOT NULL,
    major       VARCHAR(10) NOT NULL,
    minor       VARCHAR(10) NOT NULL,
    shop_idx    INT NOT NULL,
    PRIMARY KEY (beacon_uuid, major, minor)
);

-- A visit: open while end_date is NULL; last_date is where the next credit of minutes starts.
CREATE TABLE Shop_Check (
    check_idx     INT AUTO_INCREMENT PRIMARY KEY,
    u_idx         INT NOT NULL,
    shop_idx      INT NOT NULL,
    check_certkey VARCHAR(50) NOT NULL,
    check_ip      VARCHAR(50),
    la            VARCHAR(20),
    lo            VARCHAR(20),
    gps_enable    VARCHAR(1),
    start_date    DATETIME NOT NULL,
    last_date     DATETIME NOT NULL,
    total_min     INT NOT NULL DEFAULT 0,
    end_date      DATETIME
);

-- Minutes earned at a shop and not yet exchanged for coins.
CREATE TABLE User_Shop (
    u_idx    INT NOT NULL,
    shop_idx INT NOT NULL,
    min      INT NOT NULL DEFAULT 0,
    PRIMARY KEY (u_idx, shop_idx)
);

CREATE TABLE AppVersion (
    os_type             VARCHAR(20) NOT NULL,
    version             VARCHAR(20) NOT NULL,
    version_update_date DATETIME NOT NULL,
    version_desription  VARCHAR(500),
    version_status      VARCHAR(10) NOT NULL,
    version_display     VARCHAR(20) NOT NULL,
    PRIMARY KEY (os_type, version)
);

-- Minutes credited by check-ins.
CREATE TABLE History_Min (
    history_idx INT AUTO_INCREMENT PRIMARY KEY,
    u_idx       INT NOT NULL,
    shop_idx    INT NOT NULL,
    check_idx   INT NOT NULL,
    setMin      INT NOT NULL,
    del_yn      CHAR(1) NOT NULL DEFAULT 'N',
    regdate     DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Coins in (exchange) and out (use at a shop, coupon, donation); coin is signed.
CREATE TABLE History_Coin (
    history_idx  INT AUTO_INCREMENT PRIMARY KEY,
    u_idx        INT NOT NULL,
    shop_idx     INT,
    history_type VARCHAR(10) NOT NULL,
    min          INT NOT NULL DEFAULT 0,
    coin         INT NOT NULL,
    total_coin   INT NOT NULL,
    del_yn       CHAR(1) NOT NULL DEFAULT 'N',
    regdate      DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Coupons sold for coins, each for use at one shop, valid for use_days after the exchange.
CREATE TABLE Coupon_Master (
    coupon_master_idx INT PRIMARY KEY,
    shop_idx          INT NOT NULL,
    coupon_name       VARCHAR(100) NOT NULL,
    coupon_category   VARCHAR(20) NOT NULL,
    coupon_coin       INT NOT NULL,
    coupon_desc       VARCHAR(1000),
    coupon_image      VARCHAR(200),
    use_days          INT NOT NULL,
    start_date        DATETIME NOT NULL,
    end_date          DATETIME NOT NULL
);

-- A user's coupon; del_yn hides it from the user's coupons, history_del_yn from the coupon history.
CREATE TABLE User_Coupon (
    coupon_idx        INT AUTO_INCREMENT PRIMARY KEY,
    u_idx             INT NOT NULL,
    coupon_master_idx INT NOT NULL,
    use_yn            CHAR(1) NOT NULL DEFAULT 'N',
    use_date          DATETIME,
    expire_date       DATETIME NOT NULL,
    del_yn            CHAR(1) NOT NULL DEFAULT 'N',
    history_del_yn    CHAR(1) NOT NULL DEFAULT 'N',
    regdate           DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- d_status: Y open for gifts, N closed
CREATE TABLE Donation (
    d_idx      INT PRIMARY KEY,
    d_title    VARCHAR(100) NOT NULL,
    d_org      VARCHAR(100) NOT NULL,
    d_desc     VARCHAR(1000),
    d_image    VARCHAR(200),
    goal_coin  INT NOT NULL,
    d_status   CHAR(1) NOT NULL DEFAULT 'Y',
    start_date DATETIME NOT NULL,
    end_date   DATETIME NOT NULL
);

CREATE TABLE Donation_History (
    history_idx INT AUTO_INCREMENT PRIMARY KEY,
    d_idx       INT NOT NULL,
    u_idx       INT NOT NULL,
    coin        INT NOT NULL,
    del_yn      CHAR(1) NOT NULL DEFAULT 'N',
    regdate     DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Shop_Bookmark (
    u_idx    INT NOT NULL,
    shop_idx INT NOT NULL,
    regdate  DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (u_idx, shop_idx)
);

CREATE TABLE Shop_Review (
    review_idx      INT AUTO_INCREMENT PRIMARY KEY,
    shop_idx        INT NOT NULL,
    u_idx           INT NOT NULL,
    review_contents VARCHAR(2000) NOT NULL,
    grade           INT NOT NULL,
    review_image    VARCHAR(200),
    del_yn          CHAR(1) NOT NULL DEFAULT 'N',
    regdate         DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Shop_Review_Report (
    review_idx      INT NOT NULL,
    u_idx           INT NOT NULL,
    reason_category VARCHAR(20),
    reason_contents VARCHAR(1000),
    regdate         DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (review_idx, u_idx)
);

CREATE TABLE Board (
    board_idx        INT AUTO_INCREMENT PRIMARY KEY,
    board_master_idx INT NOT NULL,
    title            VARCHAR(200) NOT NULL,
    contents         TEXT NOT NULL,
    regdate          DATETIME NOT NULL
);

CREATE TABLE FAQ (
    faq_idx      INT AUTO_INCREMENT PRIMARY KEY,
    faq_category VARCHAR(20) NOT NULL,
    question     VARCHAR(500) NOT NULL,
    answer       TEXT NOT NULL
);

CREATE VIEW View_Userinfo AS
SELECT u.u_idx, u.email, u.regdate, u.phone, u.device_id, u.app_id, u.u_status, u.DeleteRequestDate, u.DeleteCompleteDate,
       u.addr, u.birth_Year, u.birth_Month, u.birth_Day, u.sex, u.os_type, u.min, u.coin,
       IFNULL(c.shop_idx, 0) AS cafe_idx, IFNULL(s.shop_logo, '') AS cafe_logo,
       u.isNotice, u.isPush, u.isAutoExchangeCoin, u.isAutoCheckin
FROM Userinfo u
LEFT JOIN Shop_Check c ON c.u_idx = u.u_idx AND c.end_date IS NULL
LEFT JOIN Shopinfo s ON s.shop_idx = c.shop_idx;

INSERT INTO ZipCode (zipcode, si, gu, dong) VALUES
('04524', '서울특별시', '중구', '명동'),
('06236', '서울특별시', '강남구', '역삼동'),
('03187', '서울특별시', '종로구', '종로1가'),
('48058', '부산광역시', '해운대구', '우동'),
('47285', '부산광역시', '부산진구', '부전동');

INSERT INTO Shopinfo (shop_idx, shop_name, shop_category, shop_type, shop_password, coin_rate, shop_status, latitude, longitude, addr, tel, shop_logo, shop_desc) VALUES
(1, '카페 벨베리아 명동', 'cafe', 'partner', '1111', 10, 'Y', 37.5636, 126.9826, '서울특별시 중구 명동길 1', '02-111-1111', '/logo/1.png', '명동의 조용한 카페'),
(2, '북카페 종로', 'cafe', 'partner', '2222', 5, 'Y', 37.5704, 126.9830, '서울특별시 종로구 종로 2', '02-222-2222', '/logo/2.png', '책과 커피'),
(3, '브런치 역삼', 'restaurant', 'partner', '3333', 20, 'Y', 37.5006, 127.0364, '서울특별시 강남구 테헤란로 3', '02-333-3333', '/logo/3.png', '브런치 전문점'),
(4, '해운대 베이커리', 'bakery', 'general', '4444', 10, 'Y', 35.1631, 129.1635, '부산광역시 해운대구 우동 4', '051-444-4444', '/logo/4.png', '바닷가 빵집'),
(5, '휴업 카페', 'cafe', 'general', '5555', 10, 'N', 37.5650, 126.9800, '서울특별시 중구 을지로 5', '02-555-5555', '/logo/5.png', '휴업 중');

INSERT INTO Beacon (beacon_uuid, major, minor, shop_idx) VALUES
('E2C56DB5-DFFB-48D2-B060-D0F5A71096E0', '1', '1', 1),
('E2C56DB5-DFFB-48D2-B060-D0F5A71096E0', '1', '2', 2),
('E2C56DB5-DFFB-48D2-B060-D0F5A71096E0', '1', '3', 3),
('E2C56DB5-DFFB-48D2-B060-D0F5A71096E0', '2', '1', 4),
('E2C56DB5-DFFB-48D2-B060-D0F5A71096E0', '9', '9', 5);

INSERT INTO AppVersion (os_type, version, version_update_date, version_desription, version_status, version_display) VALUES
('ios', '2.0.0', '2014-09-01', '첫 버전', 'old', '2.0'),
('ios', '2.1.0', '2014-10-15', '쿠폰 추가', 'current', '2.1'),
('android', '2.3.1', '2014-10-20', '기부 추가', 'current', '2.3.1');

INSERT INTO Coupon_Master (coupon_master_idx, shop_idx, coupon_name, coupon_category, coupon_coin, coupon_desc, coupon_image, use_days, start_date, end_date) VALUES
(1, 1, '아메리카노 1잔', 'cafe', 3, '따뜻한 아메리카노', '/coupon/1.png', 30, '2014-01-01', '2099-12-31'),
(2, 2, '케이크 한 조각', 'dessert', 5, '오늘의 케이크', '/coupon/2.png', 30, '2014-01-01', '2099-12-31'),
(3, 3, '브런치 세트 할인', 'food', 10, '브런치 세트 3천원 할인', '/coupon/3.png', 14, '2014-01-01', '2099-12-31'),
(4, 1, '지난 이벤트 쿠폰', 'cafe', 1, '기간이 끝난 쿠폰', '/coupon/4.png', 30, '2014-01-01', '2014-12-31');

INSERT INTO Donation (d_idx, d_title, d_org, d_desc, d_image, goal_coin, d_status, start_date, end_date) VALUES
(1, '아이들에게 책을', '나눔도서관', '어린이 도서 기부', '/donation/1.png', 1000, 'Y', '2014-01-01', '2099-12-31'),
(2, '겨울 연탄 나눔', '따뜻한 이웃', '연탄 기부', '/donation/2.png', 500, 'Y', '2014-01-01', '2099-12-31'),
(3, '지난 모금', '나눔도서관', '끝난 모금', '/donation/3.png', 100, 'N', '2014-01-01', '2014-12-31');

INSERT INTO Board (board_master_idx, title, contents, regdate) VALUES
(1, '서비스 오픈 안내', '서비스를 시작합니다.', '2014-09-01'),
(1, '가맹점 추가 안내', '종로에 가맹점이 생겼습니다.', '2014-09-05'),
(1, '쿠폰 기능 안내', '코인으로 쿠폰을 살 수 있습니다.', '2014-09-30'),
(1, '기부 기능 안내', '코인을 기부할 수 있습니다.', '2014-10-01'),
(1, '점검 안내 1', '서버 점검이 있습니다.', '2014-10-02'),
(1, '점검 안내 2', '서버 점검이 있습니다.', '2014-10-03'),
(1, '점검 안내 3', '서버 점검이 있습니다.', '2014-10-04'),
(1, '점검 안내 4', '서버 점검이 있습니다.', '2014-10-05'),
(1, '점검 안내 5', '서버 점검이 있습니다.', '2014-10-06'),
(1, '점검 안내 6', '서버 점검이 있습니다.', '2014-10-07'),
(1, '연말 이벤트', '연말에 코인을 두 배로 드립니다.', '2014-12-01'),
(2, '이벤트 당첨자 발표', '당첨을 축하합니다.', '2014-10-10');

INSERT INTO FAQ (faq_category, question, answer) VALUES
('coin', '코인은 어떻게 모으나요?', '가맹점에 체크인하면 분이 쌓이고, 분을 코인으로 바꿉니다.'),
('coin', '코인은 어디에 쓰나요?', '가맹점, 쿠폰, 기부에 씁니다.'),
('account', '비밀번호를 잊었어요.', '휴대폰 인증으로 임시 비밀번호를 받으세요.'),
('account', '휴대폰 번호가 바뀌었어요.', '로그인할 때 새 번호를 입력하세요.');

DELIMITER //

-- ---------------------------------------------------------------- users and authentication

-- The member (or device user) a phone belongs to; a left account gives way to a newer one.
CREATE FUNCTION Fn_User_By_Phone(p_phone VARCHAR(20)) RETURNS INT READS SQL DATA
BEGIN
    RETURN (SELECT u.u_idx FROM Userinfo u WHERE u.phone = p_phone ORDER BY u.u_status = 3, u.u_idx DESC LIMIT 1);
END //

CREATE FUNCTION Fn_Auth_Block_Code(p_auth_type INT) RETURNS INT DETERMINISTIC
BEGIN
    RETURN CASE p_auth_type WHEN 1 THEN -50001 WHEN 2 THEN -50002 WHEN 3 THEN -50003 WHEN 4 THEN -50004 ELSE -30000 END;
END //

-- Sends a code: five a day for one phone, after which the phone is blocked until midnight.
CREATE PROCEDURE Usp_Web_Set_Auth_Insert(IN p_auth_Type INT, IN p_auth_phone VARCHAR(20), IN p_auth_num VARCHAR(10),
    OUT p_auth_idx INT, OUT p_resultCode INT, OUT p_auth_count INT, OUT p_block_endDate DATETIME)
BEGIN
    SELECT COUNT(*) INTO p_auth_count FROM Auth a WHERE a.auth_phone = p_auth_phone AND a.regdate >= CURDATE();
    IF p_auth_count >= 5 THEN
        SET p_auth_idx = 0, p_resultCode = Fn_Auth_Block_Code(p_auth_Type), p_block_endDate = CURDATE() + INTERVAL 1 DAY;
    ELSE
        INSERT INTO Auth (auth_type, auth_phone, auth_num) VALUES (p_auth_Type, p_auth_phone, p_auth_num);
        SET p_auth_idx = LAST_INSERT_ID(), p_auth_count = p_auth_count + 1, p_resultCode = 1, p_block_endDate = NULL;
    END IF;
    SELECT p_auth_idx AS auth_idx, p_auth_count AS auth_count;
END //

-- Confirms a code; a wrong one is counted, and the fifth wrong one blocks the phone until midnight.
CREATE PROCEDURE Usp_Web_Set_Auth_CheckProcess(IN p_auth_idx INT, IN p_auth_type VARCHAR(2), IN p_auth_phone VARCHAR(20), IN p_auth_num VARCHAR(10),
    OUT p_resultCode INT, OUT p_auth_count INT, OUT p_block_endDate DATETIME)
proc: BEGIN
    DECLARE v_num VARCHAR(10);
    DECLARE v_phone VARCHAR(20);
    SET p_auth_count = 0, p_block_endDate = NULL;
    SELECT a.auth_num, a.auth_phone, a.fail_count INTO v_num, v_phone, p_auth_count
    FROM Auth a WHERE a.auth_idx = p_auth_idx AND a.auth_type = p_auth_type;
    IF v_num IS NULL THEN SET p_resultCode = -30000; LEAVE proc; END IF;
    IF v_phone <> p_auth_phone THEN SET p_resultCode = -30001; LEAVE proc; END IF;
    IF p_auth_count >= 5 THEN
        SET p_resultCode = Fn_Auth_Block_Code(p_auth_type), p_block_endDate = CURDATE() + INTERVAL 1 DAY;
    ELSEIF v_num <> p_auth_num THEN
        UPDATE Auth a SET a.fail_count = a.fail_count + 1 WHERE a.auth_idx = p_auth_idx;
        SET p_auth_count = p_auth_count + 1, p_resultCode = -30000;
        IF p_auth_count >= 5 THEN SET p_resultCode = Fn_Auth_Block_Code(p_auth_type), p_block_endDate = CURDATE() + INTERVAL 1 DAY; END IF;
    ELSE
        UPDATE Auth a SET a.confirm_yn = 'Y' WHERE a.auth_idx = p_auth_idx;
        SET p_resultCode = 1;
    END IF;
    SELECT p_resultCode AS resultCode, p_auth_count AS auth_count;
END //

CREATE PROCEDURE Usp_Web_Get_Auth_Check(IN p_auth_idx INT, IN p_auth_phone VARCHAR(20), IN p_auth_num VARCHAR(10), OUT p_resultCode INT)
BEGIN
    SELECT a.auth_idx, a.auth_type, a.auth_phone, a.regdate FROM Auth a
    WHERE a.auth_idx = p_auth_idx AND a.auth_phone = p_auth_phone AND a.auth_num = p_auth_num AND a.confirm_yn = 'Y';
    SET p_resultCode = IF(FOUND_ROWS() > 0, 1, -30000);
END //

CREATE PROCEDURE Usp_Web_Get_Userinfo_By_phone(IN p_phone VARCHAR(20))
BEGIN
    SELECT v.* FROM View_Userinfo v WHERE v.u_idx = Fn_User_By_Phone(p_phone);
END //

CREATE PROCEDURE Usp_Web_Get_Userinfo_By_idx(IN p_u_idx INT)
BEGIN
    SELECT v.* FROM View_Userinfo v WHERE v.u_idx = p_u_idx;
END //

CREATE PROCEDURE Usp_Web_Set_Userinfo_Insert(IN p_pwd VARCHAR(50), IN p_phone VARCHAR(20), IN p_birth_year VARCHAR(4), IN p_birth_month VARCHAR(2),
    IN p_birth_day VARCHAR(2), IN p_email VARCHAR(100), IN p_sex VARCHAR(1), IN p_addr VARCHAR(200), IN p_device_id VARCHAR(200),
    IN p_app_id VARCHAR(500), IN p_os_type VARCHAR(20), OUT p_resultCode INT, OUT p_u_idx INT)
BEGIN
    IF EXISTS (SELECT 1 FROM Userinfo u WHERE u.phone = p_phone AND u.u_status <> 3) THEN
        SET p_resultCode = -40005, p_u_idx = 0;
    ELSE
        INSERT INTO Userinfo (pwd, phone, birth_Year, birth_Month, birth_Day, email, sex, addr, device_id, app_id, os_type, u_status)
        VALUES (SHA2(p_pwd, 256), p_phone, p_birth_year, p_birth_month, p_birth_day, p_email, p_sex, p_addr, p_device_id, p_app_id, p_os_type, 1);
        SET p_resultCode = 1, p_u_idx = LAST_INSERT_ID();
    END IF;
END //

-- A user known only by its device: the same device finds the same user again.
CREATE PROCEDURE Usp_Web_Set_Userinfo_Tempuser_Insert(IN p_device_id VARCHAR(200), IN p_app_id VARCHAR(500), IN p_os_type VARCHAR(20),
    OUT p_resultCode INT, OUT p_u_idx INT)
BEGIN
    SET p_u_idx = (SELECT u.u_idx FROM Userinfo u WHERE u.device_id = p_device_id AND u.u_status = 0 ORDER BY u.u_idx LIMIT 1);
    IF p_u_idx IS NULL THEN
        INSERT INTO Userinfo (device_id, app_id, os_type, u_status) VALUES (p_device_id, p_app_id, p_os_type, 0);
        SET p_u_idx = LAST_INSERT_ID();
    ELSE
        UPDATE Userinfo u SET u.app_id = p_app_id, u.os_type = p_os_type WHERE u.u_idx = p_u_idx;
    END IF;
    SET p_resultCode = 1;
    SELECT v.* FROM View_Userinfo v WHERE v.u_idx = p_u_idx;
END //

CREATE PROCEDURE Usp_Web_Set_Userinfo_Tempuser_Join(IN p_u_idx INT, IN p_pwd VARCHAR(50), IN p_phone VARCHAR(20), IN p_birth_year VARCHAR(4),
    IN p_birth_month VARCHAR(2), IN p_birth_day VARCHAR(2), IN p_email VARCHAR(100), IN p_sex VARCHAR(1), IN p_addr VARCHAR(200),
    IN p_device_id VARCHAR(200), IN p_app_id VARCHAR(500), IN p_os_type VARCHAR(20), OUT p_resultCode INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx) THEN
        SET p_resultCode = -40000;
    ELSEIF NOT EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status = 0) THEN
        SET p_resultCode = -40011;
    ELSEIF EXISTS (SELECT 1 FROM Userinfo u WHERE u.phone = p_phone AND u.u_status <> 3) THEN
        SET p_resultCode = -40005;
    ELSE
        UPDATE Userinfo u SET u.pwd = SHA2(p_pwd, 256), u.phone = p_phone, u.birth_Year = p_birth_year, u.birth_Month = p_birth_month,
            u.birth_Day = p_birth_day, u.email = p_email, u.sex = p_sex, u.addr = p_addr, u.device_id = p_device_id,
            u.app_id = p_app_id, u.os_type = p_os_type, u.u_status = 1, u.regdate = NOW()
        WHERE u.u_idx = p_u_idx;
        SET p_resultCode = 1;
    END IF;
    SELECT p_resultCode AS resultCode;
END //

-- Why an account can't sign in, or 1; checks the password when one is given.
CREATE FUNCTION Fn_Login_Code(p_u_idx INT, p_pwd VARCHAR(50)) RETURNS INT READS SQL DATA
BEGIN
    DECLARE v_status INT;
    DECLARE v_pwd CHAR(64);
    SELECT u.u_status, u.pwd INTO v_status, v_pwd FROM Userinfo u WHERE u.u_idx = p_u_idx;
    RETURN CASE
        WHEN v_status IS NULL OR v_status = 0 THEN -40000
        WHEN v_status = 3 THEN -40002
        WHEN p_pwd IS NOT NULL AND v_pwd <> SHA2(p_pwd, 256) THEN -40006
        WHEN v_status = 2 THEN -40001
        WHEN v_status = 4 THEN -40003
        WHEN v_status = 5 THEN -40007
        WHEN v_status <> 1 THEN -40004
        ELSE 1 END;
END //

-- Signs in to a member account; a new_phone, when given, becomes the account's phone.
CREATE PROCEDURE Usp_Web_Set_Userinfo_Login(IN p_pwd VARCHAR(50), IN p_phone VARCHAR(20), IN p_new_phone VARCHAR(20), IN p_device_id VARCHAR(200),
    IN p_app_id VARCHAR(500), IN p_os_type VARCHAR(20), OUT p_resultCode INT, OUT p_u_idx INT)
BEGIN
    SET p_u_idx = Fn_User_By_Phone(p_phone);
    SET p_resultCode = Fn_Login_Code(p_u_idx, p_pwd);
    IF p_resultCode = 1 AND IFNULL(p_new_phone, '') <> '' AND p_new_phone <> p_phone
       AND EXISTS (SELECT 1 FROM Userinfo u WHERE u.phone = p_new_phone AND u.u_status <> 3) THEN
        SET p_resultCode = -40005;
    END IF;
    IF p_resultCode = 1 THEN
        UPDATE Userinfo u SET u.device_id = p_device_id, u.app_id = p_app_id, u.os_type = p_os_type,
            u.phone = IF(IFNULL(p_new_phone, '') = '', u.phone, p_new_phone)
        WHERE u.u_idx = p_u_idx;
    ELSE
        SET p_u_idx = IFNULL(p_u_idx, 0);
    END IF;
    SELECT p_resultCode AS resultCode, p_u_idx AS u_idx;
END //

-- The device user's session moves to the member that phone and pwd name: its minutes and coins go
-- with it, the device user is closed, and prev_u_idx is the device user's index.
CREATE PROCEDURE Usp_Web_Set_Userinfo_Tempuser_Transfer(IN p_u_idx INT, IN p_pwd VARCHAR(50), IN p_phone VARCHAR(20), IN p_new_phone VARCHAR(20),
    IN p_device_id VARCHAR(200), IN p_app_id VARCHAR(500), IN p_os_type VARCHAR(20), OUT p_ResultCode INT, OUT p_prev_u_idx INT)
BEGIN
    DECLARE v_member INT DEFAULT Fn_User_By_Phone(p_phone);
    SET p_prev_u_idx = 0;
    SET p_ResultCode = Fn_Login_Code(v_member, p_pwd);
    IF p_ResultCode = 1 AND NOT EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status = 0) THEN
        SET p_ResultCode = -40011;
    END IF;
    IF p_ResultCode = 1 THEN
        UPDATE Userinfo m JOIN Userinfo t ON t.u_idx = p_u_idx
        SET m.min = m.min + t.min, m.coin = m.coin + t.coin, m.device_id = p_device_id, m.app_id = p_app_id, m.os_type = p_os_type,
            m.phone = IF(IFNULL(p_new_phone, '') = '', m.phone, p_new_phone)
        WHERE m.u_idx = v_member;
        INSERT INTO User_Shop (u_idx, shop_idx, min) SELECT v_member, s.shop_idx, s.min FROM User_Shop s WHERE s.u_idx = p_u_idx
        ON DUPLICATE KEY UPDATE min = User_Shop.min + VALUES(min);
        DELETE FROM User_Shop WHERE u_idx = p_u_idx;
        UPDATE Userinfo t SET t.min = 0, t.coin = 0, t.u_status = 3, t.DeleteCompleteDate = NOW() WHERE t.u_idx = p_u_idx;
        SET p_prev_u_idx = p_u_idx;
    END IF;
    SELECT p_ResultCode AS ResultCode, p_prev_u_idx AS prev_u_idx;
END //

CREATE PROCEDURE Usp_Web_Set_Userinfo_Password_update(IN p_u_idx INT, IN p_pwd VARCHAR(50), IN p_newPwd VARCHAR(50), OUT p_resultCode INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status = 1) THEN
        SET p_resultCode = -40000;
    ELSEIF NOT EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.pwd = SHA2(p_pwd, 256)) THEN
        SET p_resultCode = -40006;
    ELSE
        UPDATE Userinfo u SET u.pwd = SHA2(p_newPwd, 256) WHERE u.u_idx = p_u_idx;
        SET p_resultCode = 1;
    END IF;
    SELECT p_resultCode AS resultCode;
END //

CREATE PROCEDURE Usp_Web_Set_Appid_update(IN p_u_idx INT, IN p_app_id VARCHAR(500), OUT p_ResultCode INT)
BEGIN
    UPDATE Userinfo u SET u.app_id = p_app_id WHERE u.u_idx = p_u_idx AND u.u_status IN (0, 1);
    SET p_ResultCode = IF(ROW_COUNT() > 0 OR EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status IN (0, 1)), 1, -40000);
    SELECT p_ResultCode AS ResultCode;
END //

CREATE PROCEDURE Usp_Web_Set_Userinfo_update(IN p_u_idx INT, IN p_sex VARCHAR(1), IN p_birth_Year VARCHAR(4), IN p_birth_Month VARCHAR(2),
    IN p_Birth_Day VARCHAR(2), IN p_addr VARCHAR(200), OUT p_ResultCode INT)
BEGIN
    IF EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status = 1) THEN
        UPDATE Userinfo u SET u.sex = p_sex, u.birth_Year = p_birth_Year, u.birth_Month = p_birth_Month, u.birth_Day = p_Birth_Day, u.addr = p_addr
        WHERE u.u_idx = p_u_idx;
        SET p_ResultCode = 1;
    ELSE
        SET p_ResultCode = -40000;
    END IF;
    SELECT p_ResultCode AS ResultCode;
END //

-- A leave request: the account stays, marked as leaving from the date returned.
CREATE PROCEDURE Usp_Web_Set_User_Leave(IN p_u_idx INT, IN p_pwd VARCHAR(50), OUT p_ResultCode INT, OUT p_DeleteDate DATETIME)
BEGIN
    SET p_ResultCode = Fn_Login_Code(p_u_idx, p_pwd), p_DeleteDate = NULL;
    IF p_ResultCode = 1 THEN
        SET p_DeleteDate = NOW();
        UPDATE Userinfo u SET u.u_status = 2, u.DeleteRequestDate = p_DeleteDate WHERE u.u_idx = p_u_idx;
    END IF;
    SELECT p_ResultCode AS ResultCode, p_DeleteDate AS DeleteDate;
END //

CREATE PROCEDURE Usp_Web_Set_Userinfo_Hold(IN p_phone VARCHAR(20), OUT p_resultCode INT)
BEGIN
    UPDATE Userinfo u SET u.u_status = 5 WHERE u.u_idx = Fn_User_By_Phone(p_phone) AND u.u_status = 1;
    SET p_resultCode = IF(ROW_COUNT() > 0, 1, -40000);
END //

-- A temporary password for a phone whose code was confirmed; the code can't be used again.
CREATE PROCEDURE Usp_Web_Set_Userinfo_TempPassword_update(IN p_auth_idx INT, IN p_auth_phone VARCHAR(20), IN p_auth_num VARCHAR(10),
    OUT p_ResultCode INT, OUT p_newPwd VARCHAR(15))
BEGIN
    DECLARE v_u_idx INT DEFAULT Fn_User_By_Phone(p_auth_phone);
    SET p_newPwd = NULL;
    IF NOT EXISTS (SELECT 1 FROM Auth a WHERE a.auth_idx = p_auth_idx AND a.auth_phone = p_auth_phone AND a.auth_num = p_auth_num AND a.confirm_yn = 'Y') THEN
        SET p_ResultCode = -30000;
    ELSEIF Fn_Login_Code(v_u_idx, NULL) <> 1 THEN
        SET p_ResultCode = Fn_Login_Code(v_u_idx, NULL);
    ELSE
        SET p_newPwd = LEFT(MD5(RAND()), 8);
        UPDATE Userinfo u SET u.pwd = SHA2(p_newPwd, 256) WHERE u.u_idx = v_u_idx;
        UPDATE Auth a SET a.confirm_yn = 'U' WHERE a.auth_idx = p_auth_idx;
        SET p_ResultCode = 1;
    END IF;
END //

CREATE PROCEDURE usp_Web_Get_ZipCode_List()
BEGIN
    SELECT z.zipcode, z.si, z.gu, z.dong FROM ZipCode z ORDER BY z.si, z.gu, z.dong;
END //

CREATE PROCEDURE usp_Web_Get_ZipCode_Si_List()
BEGIN
    SELECT DISTINCT z.si FROM ZipCode z ORDER BY z.si;
END //

CREATE PROCEDURE usp_Web_Get_ZipCode_GU_List(IN p_si VARCHAR(50))
BEGIN
    SELECT DISTINCT z.gu FROM ZipCode z WHERE z.si = p_si ORDER BY z.gu;
END //

-- ---------------------------------------------------------------- check-in, settings, app version

-- A beacon of an open shop starts a visit (ending the user's other open visits) and returns its key.
CREATE PROCEDURE Usp_Web_Set_Check_Insert(IN p_u_idx INT, IN p_beacon_uuid VARCHAR(50), IN p_Major VARCHAR(10), IN p_Minor VARCHAR(10),
    IN p_check_ip VARCHAR(50), IN p_la VARCHAR(20), IN p_lo VARCHAR(20), IN p_gps_enable VARCHAR(1),
    OUT p_shop_idx INT, OUT p_nowDate DATETIME, OUT p_check_certkey VARCHAR(50), OUT p_shop_name VARCHAR(50), OUT p_ReturnCode INT)
proc: BEGIN
    DECLARE v_status CHAR(1);
    SET p_shop_idx = NULL, p_nowDate = NOW(), p_check_certkey = NULL, p_shop_name = NULL;
    SELECT s.shop_idx, s.shop_name, s.shop_status INTO p_shop_idx, p_shop_name, v_status
    FROM Beacon b JOIN Shopinfo s ON s.shop_idx = b.shop_idx
    WHERE b.beacon_uuid = p_beacon_uuid AND b.major = p_Major AND b.minor = p_Minor;
    IF v_status IS NULL THEN SET p_ReturnCode = -60000; LEAVE proc; END IF;
    IF v_status <> 'Y' THEN SET p_ReturnCode = -70006; LEAVE proc; END IF;
    IF NOT EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status IN (0, 1)) THEN SET p_ReturnCode = -40000; LEAVE proc; END IF;
    UPDATE Shop_Check c SET c.end_date = p_nowDate WHERE c.u_idx = p_u_idx AND c.end_date IS NULL;
    SET p_check_certkey = REPLACE(UUID(), '-', '');
    INSERT INTO Shop_Check (u_idx, shop_idx, check_certkey, check_ip, la, lo, gps_enable, start_date, last_date)
    VALUES (p_u_idx, p_shop_idx, p_check_certkey, p_check_ip, p_la, p_lo, p_gps_enable, p_nowDate, p_nowDate);
    SET p_ReturnCode = 1;
END //

-- Credits the whole minutes since the visit's last credit to the visit, the shop's minutes and the
-- user; p_close ends the visit. Exchangeable when the shop's minutes reach its coin rate; the popup
-- opens when this credit made them reach it.
CREATE PROCEDURE Sp_Check_Credit(IN p_u_idx INT, IN p_beacon_uuid VARCHAR(50), IN p_Major VARCHAR(10), IN p_Minor VARCHAR(10),
    IN p_check_certkey VARCHAR(50), IN p_close BOOLEAN, OUT p_code INT, OUT p_shop_idx INT, OUT p_shop_name VARCHAR(50), OUT p_setMin INT,
    OUT p_TotalCheckMin INT, OUT p_UserMin INT, OUT p_nowDate DATETIME, OUT p_Exchangeable_Min INT, OUT p_coin_rate INT,
    OUT p_popup VARCHAR(1), OUT p_exchange_yn CHAR(1))
proc: BEGIN
    DECLARE v_check INT;
    DECLARE v_last DATETIME;
    SET p_shop_idx = NULL, p_nowDate = NOW(), p_setMin = 0;
    SELECT s.shop_idx, s.shop_name, s.coin_rate INTO p_shop_idx, p_shop_name, p_coin_rate
    FROM Beacon b JOIN Shopinfo s ON s.shop_idx = b.shop_idx
    WHERE b.beacon_uuid = p_beacon_uuid AND b.major = p_Major AND b.minor = p_Minor;
    IF p_shop_idx IS NULL THEN SET p_code = -60000; LEAVE proc; END IF;
    SELECT c.check_idx, c.last_date INTO v_check, v_last FROM Shop_Check c
    WHERE c.u_idx = p_u_idx AND c.shop_idx = p_shop_idx AND c.check_certkey = p_check_certkey AND c.end_date IS NULL;
    IF v_check IS NULL THEN SET p_code = -10000; LEAVE proc; END IF;

    SET p_setMin = TIMESTAMPDIFF(MINUTE, v_last, p_nowDate);
    UPDATE Shop_Check c SET c.total_min = c.total_min + p_setMin, c.last_date = v_last + INTERVAL p_setMin MINUTE,
        c.end_date = IF(p_close, p_nowDate, NULL)
    WHERE c.check_idx = v_check;
    INSERT INTO User_Shop (u_idx, shop_idx, min) VALUES (p_u_idx, p_shop_idx, p_setMin) ON DUPLICATE KEY UPDATE min = min + p_setMin;
    UPDATE Userinfo u SET u.min = u.min + p_setMin WHERE u.u_idx = p_u_idx;
    IF p_setMin > 0 THEN
        INSERT INTO History_Min (u_idx, shop_idx, check_idx, setMin) VALUES (p_u_idx, p_shop_idx, v_check, p_setMin);
    END IF;

    SELECT c.total_min INTO p_TotalCheckMin FROM Shop_Check c WHERE c.check_idx = v_check;
    SELECT u.min INTO p_UserMin FROM Userinfo u WHERE u.u_idx = p_u_idx;
    SELECT us.min INTO p_Exchangeable_Min FROM User_Shop us WHERE us.u_idx = p_u_idx AND us.shop_idx = p_shop_idx;
    SET p_exchange_yn = IF(p_Exchangeable_Min >= p_coin_rate, 'Y', 'N');
    SET p_popup = IF(p_Exchangeable_Min >= p_coin_rate AND p_Exchangeable_Min - p_setMin < p_coin_rate, 'Y', 'N');
    SET p_code = 1;
END //

CREATE PROCEDURE Usp_Web_Set_Check_Update(IN p_u_idx INT, IN p_beacon_uuid VARCHAR(50), IN p_Major VARCHAR(10), IN p_Minor VARCHAR(10),
    IN p_check_ip VARCHAR(50), IN p_check_certkey VARCHAR(50), IN p_la VARCHAR(20), IN p_lo VARCHAR(20), IN p_gps_enable VARCHAR(1),
    OUT p_shop_idx INT, OUT p_shop_name VARCHAR(50), OUT p_setMin INT, OUT p_TotalCheckMin INT, OUT p_UserMin INT, OUT p_nowDate DATETIME,
    OUT p_Exchangeable_Min INT, OUT p_shop_coin_rate INT, OUT p_open_exchange_popup VARCHAR(50), OUT p_resultCode INT, OUT p_exchange_yn CHAR(1))
BEGIN
    CALL Sp_Check_Credit(p_u_idx, p_beacon_uuid, p_Major, p_Minor, p_check_certkey, FALSE, p_resultCode, p_shop_idx, p_shop_name, p_setMin,
        p_TotalCheckMin, p_UserMin, p_nowDate, p_Exchangeable_Min, p_shop_coin_rate, p_open_exchange_popup, p_exchange_yn);
END //

CREATE PROCEDURE Usp_Web_Set_Check_Out(IN p_u_idx INT, IN p_beacon_uuid VARCHAR(50), IN p_Major VARCHAR(10), IN p_Minor VARCHAR(10),
    IN p_check_ip VARCHAR(50), IN p_check_certkey VARCHAR(50), IN p_la VARCHAR(20), IN p_lo VARCHAR(20), IN p_gps_enable VARCHAR(1),
    OUT p_shop_idx INT, OUT p_shop_name VARCHAR(50), OUT p_setMin INT, OUT p_TotalCheckMin INT, OUT p_UserMin INT, OUT p_nowDate DATETIME,
    OUT p_Exchangeable_Min INT, OUT p_open_exchange_popup VARCHAR(50), OUT p_ReturnCode INT, OUT p_exchange_yn CHAR(1))
BEGIN
    DECLARE v_coin_rate INT;
    CALL Sp_Check_Credit(p_u_idx, p_beacon_uuid, p_Major, p_Minor, p_check_certkey, TRUE, p_ReturnCode, p_shop_idx, p_shop_name, p_setMin,
        p_TotalCheckMin, p_UserMin, p_nowDate, p_Exchangeable_Min, v_coin_rate, p_open_exchange_popup, p_exchange_yn);
END //

CREATE PROCEDURE Usp_Web_Set_User_Config_Update(IN p_u_idx INT, IN p_isNotice CHAR(1), IN p_isPush CHAR(1), IN p_isAutoExchangeCoin CHAR(1),
    IN p_isAutoCheckin CHAR(1), OUT p_ResultCode INT)
BEGIN
    IF EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status IN (0, 1)) THEN
        UPDATE Userinfo u SET u.isNotice = p_isNotice, u.isPush = p_isPush, u.isAutoExchangeCoin = p_isAutoExchangeCoin, u.isAutoCheckin = p_isAutoCheckin
        WHERE u.u_idx = p_u_idx;
        SET p_ResultCode = 1;
    ELSE
        SET p_ResultCode = -40000;
    END IF;
END //

CREATE PROCEDURE Usp_Web_Set_CoinAutoExchange_Update(IN p_u_idx INT, IN p_coin_auto_exchange CHAR(1), OUT p_resultCode INT)
BEGIN
    IF EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status IN (0, 1)) THEN
        UPDATE Userinfo u SET u.isAutoExchangeCoin = p_coin_auto_exchange WHERE u.u_idx = p_u_idx;
        SET p_resultCode = 1;
    ELSE
        SET p_resultCode = -40000;
    END IF;
END //

CREATE PROCEDURE Usp_Web_Get_AppVersionCheck(IN p_os_type VARCHAR(20))
BEGIN
    SELECT v.version, v.version_update_date, v.version_desription, v.os_type, v.version_status, v.version_display
    FROM AppVersion v WHERE v.os_type = p_os_type ORDER BY v.version_update_date DESC LIMIT 1;
END //

-- ---------------------------------------------------------------- coins

-- Shops whose minutes reach the coin rate, with the coins they would make.
CREATE PROCEDURE usp_Web_Get_ExchangeableCoin_List(IN p_u_idx INT, IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM User_Shop us JOIN Shopinfo s ON s.shop_idx = us.shop_idx
    WHERE us.u_idx = p_u_idx AND us.min >= s.coin_rate;
    SELECT s.shop_idx, s.shop_name, s.shop_logo, us.min, s.coin_rate, us.min DIV s.coin_rate AS coin
    FROM User_Shop us JOIN Shopinfo s ON s.shop_idx = us.shop_idx
    WHERE us.u_idx = p_u_idx AND us.min >= s.coin_rate ORDER BY us.min DESC, s.shop_idx LIMIT v_offset, 10;
END //

-- Shops whose minutes don't yet reach the coin rate, with the minutes still needed.
CREATE PROCEDURE usp_Web_Get_NonExchangeableCoin_List(IN p_u_idx INT, IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM User_Shop us JOIN Shopinfo s ON s.shop_idx = us.shop_idx
    WHERE us.u_idx = p_u_idx AND us.min > 0 AND us.min < s.coin_rate;
    SELECT s.shop_idx, s.shop_name, s.shop_logo, us.min, s.coin_rate, s.coin_rate - us.min AS need_min
    FROM User_Shop us JOIN Shopinfo s ON s.shop_idx = us.shop_idx
    WHERE us.u_idx = p_u_idx AND us.min > 0 AND us.min < s.coin_rate ORDER BY us.min DESC, s.shop_idx LIMIT v_offset, 10;
END //

-- The user's coins exchanged and spent at one shop.
CREATE PROCEDURE usp_Web_Get_ExchangeableCoin_History(IN p_u_idx INT, IN p_shop_idx INT, IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM History_Coin h WHERE h.u_idx = p_u_idx AND h.shop_idx = p_shop_idx AND h.del_yn = 'N';
    SELECT h.history_idx, h.history_type, h.min, h.coin, h.total_coin, h.regdate FROM History_Coin h
    WHERE h.u_idx = p_u_idx AND h.shop_idx = p_shop_idx AND h.del_yn = 'N' ORDER BY h.history_idx DESC LIMIT v_offset, 10;
END //

-- The minutes the user's visits earned at one shop.
CREATE PROCEDURE usp_Web_Get_NonExchangeableCoin_History(IN p_u_idx INT, IN p_shop_idx INT, IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM History_Min h WHERE h.u_idx = p_u_idx AND h.shop_idx = p_shop_idx AND h.del_yn = 'N';
    SELECT h.history_idx, h.check_idx, h.setMin, h.regdate FROM History_Min h
    WHERE h.u_idx = p_u_idx AND h.shop_idx = p_shop_idx AND h.del_yn = 'N' ORDER BY h.history_idx DESC LIMIT v_offset, 10;
END //

-- Minutes earned at a shop become coins at its rate, in whole coins.
CREATE PROCEDURE Usp_Web_Set_Coin_Exchange(IN p_u_idx INT, IN p_shop_idx INT, IN p_setMin INT,
    OUT p_resultCode INT, OUT p_exchangeCoin INT, OUT p_totalCoin INT)
proc: BEGIN
    DECLARE v_rate INT;
    DECLARE v_min INT DEFAULT 0;
    SET p_exchangeCoin = 0;
    SET p_totalCoin = IFNULL((SELECT u.coin FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status IN (0, 1)), 0);
    SELECT s.coin_rate INTO v_rate FROM Shopinfo s WHERE s.shop_idx = p_shop_idx;
    SELECT us.min INTO v_min FROM User_Shop us WHERE us.u_idx = p_u_idx AND us.shop_idx = p_shop_idx;
    IF NOT EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status IN (0, 1)) THEN SET p_resultCode = -40000; LEAVE proc; END IF;
    IF v_rate IS NULL THEN SET p_resultCode = -10000; LEAVE proc; END IF;
    IF p_setMin <= 0 OR p_setMin MOD v_rate <> 0 THEN SET p_resultCode = -70003; LEAVE proc; END IF;
    IF v_min < p_setMin THEN SET p_resultCode = -70000; LEAVE proc; END IF;

    SET p_exchangeCoin = p_setMin DIV v_rate, p_totalCoin = p_totalCoin + p_exchangeCoin;
    UPDATE User_Shop us SET us.min = us.min - p_setMin WHERE us.u_idx = p_u_idx AND us.shop_idx = p_shop_idx;
    UPDATE Userinfo u SET u.min = u.min - p_setMin, u.coin = p_totalCoin WHERE u.u_idx = p_u_idx;
    INSERT INTO History_Coin (u_idx, shop_idx, history_type, min, coin, total_coin) VALUES (p_u_idx, p_shop_idx, 'exchange', p_setMin, p_exchangeCoin, p_totalCoin);
    SET p_resultCode = 1;
END //

-- Takes coins from the user: the user's balance after, or the refusal. Spends at p_shop_idx
-- (history p_type), which may be NULL for a coupon or a donation.
CREATE PROCEDURE Sp_Coin_Spend(IN p_u_idx INT, IN p_shop_idx INT, IN p_type VARCHAR(10), IN p_coin INT, OUT p_code INT, OUT p_totalCoin INT)
proc: BEGIN
    SET p_totalCoin = (SELECT u.coin FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status IN (0, 1));
    IF p_totalCoin IS NULL THEN SET p_code = -40000, p_totalCoin = 0; LEAVE proc; END IF;
    IF p_coin <= 0 THEN SET p_code = -70003; LEAVE proc; END IF;
    IF p_totalCoin < p_coin THEN SET p_code = -70002; LEAVE proc; END IF;
    SET p_totalCoin = p_totalCoin - p_coin;
    UPDATE Userinfo u SET u.coin = p_totalCoin WHERE u.u_idx = p_u_idx;
    INSERT INTO History_Coin (u_idx, shop_idx, history_type, coin, total_coin) VALUES (p_u_idx, p_shop_idx, p_type, -p_coin, p_totalCoin);
    SET p_code = 1;
END //

-- Spends coins at an open shop; p_found tells whether the shop was named rightly.
CREATE PROCEDURE Sp_Coin_Use(IN p_u_idx INT, IN p_shop_idx INT, IN p_found BOOLEAN, IN p_refusal INT, IN p_setCoin INT,
    OUT p_resultCode INT, OUT p_totalCoin INT, OUT p_shop_name VARCHAR(100), OUT p_shopIndex INT)
BEGIN
    DECLARE v_status CHAR(1);
    SELECT s.shop_name, s.shop_status INTO p_shop_name, v_status FROM Shopinfo s WHERE s.shop_idx = p_shop_idx AND p_found;
    SET p_shopIndex = IF(p_found, p_shop_idx, 0);
    SET p_totalCoin = IFNULL((SELECT u.coin FROM Userinfo u WHERE u.u_idx = p_u_idx), 0);
    IF v_status IS NULL THEN
        SET p_resultCode = p_refusal;
    ELSEIF v_status <> 'Y' THEN
        SET p_resultCode = -70006;
    ELSE
        CALL Sp_Coin_Spend(p_u_idx, p_shop_idx, 'use', p_setCoin, p_resultCode, p_totalCoin);
    END IF;
END //

CREATE PROCEDURE Usp_Web_Set_Coin_Use_password(IN p_u_idx INT, IN p_shop_idx INT, IN p_shop_password VARCHAR(20), IN p_setCoin INT,
    OUT p_resultCode INT, OUT p_totalCoin INT, OUT p_shop_name VARCHAR(100), OUT p_shopIndex INT)
BEGIN
    DECLARE v_found BOOLEAN DEFAULT EXISTS (SELECT 1 FROM Shopinfo s WHERE s.shop_idx = p_shop_idx AND s.shop_password = p_shop_password);
    CALL Sp_Coin_Use(p_u_idx, p_shop_idx, v_found, -70005, p_setCoin, p_resultCode, p_totalCoin, p_shop_name, p_shopIndex);
END //

CREATE PROCEDURE Usp_Web_Set_Coin_Use_Beacon(IN p_u_idx INT, IN p_beacon_uuid VARCHAR(50), IN p_beacon_major VARCHAR(10), IN p_beacon_minor VARCHAR(10),
    IN p_setCoin INT, OUT p_resultCode INT, OUT p_totalCoin INT, OUT p_shop_name VARCHAR(100), OUT p_shopIndex INT)
BEGIN
    DECLARE v_shop INT DEFAULT (SELECT b.shop_idx FROM Beacon b WHERE b.beacon_uuid = p_beacon_uuid AND b.major = p_beacon_major AND b.minor = p_beacon_minor);
    CALL Sp_Coin_Use(p_u_idx, v_shop, v_shop IS NOT NULL, -60000, p_setCoin, p_resultCode, p_totalCoin, p_shop_name, p_shopIndex);
END //

-- ---------------------------------------------------------------- coupons

-- Kilometres from a position sent as text to a shop; NULL when the position is empty.
CREATE FUNCTION Fn_Distance(p_latitude VARCHAR(20), p_longitude VARCHAR(20), p_shop_lat DOUBLE, p_shop_lon DOUBLE) RETURNS DOUBLE DETERMINISTIC
BEGIN
    DECLARE v_lat DOUBLE;
    DECLARE v_lon DOUBLE;
    IF IFNULL(p_latitude, '') = '' OR IFNULL(p_longitude, '') = '' THEN RETURN NULL; END IF;
    SET v_lat = CAST(p_latitude AS DOUBLE), v_lon = CAST(p_longitude AS DOUBLE);
    RETURN ROUND(6371 * 2 * ASIN(SQRT(POW(SIN(RADIANS(p_shop_lat - v_lat) / 2), 2)
        + COS(RADIANS(v_lat)) * COS(RADIANS(p_shop_lat)) * POW(SIN(RADIANS(p_shop_lon - v_lon) / 2), 2))), 3);
END //

-- Coupons on sale now; available Y keeps those the user's coins pay for; sort distance, coin or new.
CREATE PROCEDURE Usp_Web_Get_Coupon_List(IN p_u_idx INT, IN p_latitude VARCHAR(20), IN p_longitude VARCHAR(20), IN p_coupon_category VARCHAR(20),
    IN p_sort VARCHAR(10), IN p_available VARCHAR(1), IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    DECLARE v_coin INT DEFAULT IFNULL((SELECT u.coin FROM Userinfo u WHERE u.u_idx = p_u_idx), 0);
    CREATE OR REPLACE TEMPORARY TABLE Tmp_Coupon AS
    SELECT m.coupon_master_idx, m.coupon_name, m.coupon_category, m.coupon_coin, m.coupon_image, m.end_date, s.shop_idx, s.shop_name,
           Fn_Distance(p_latitude, p_longitude, s.latitude, s.longitude) AS distance, IF(m.coupon_coin <= v_coin, 'Y', 'N') AS available
    FROM Coupon_Master m JOIN Shopinfo s ON s.shop_idx = m.shop_idx
    WHERE NOW() BETWEEN m.start_date AND m.end_date
      AND (IFNULL(p_coupon_category, '') = '' OR m.coupon_category = p_coupon_category)
      AND (IFNULL(p_available, '') <> 'Y' OR m.coupon_coin <= v_coin);
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM Tmp_Coupon;
    SELECT t.* FROM Tmp_Coupon t
    ORDER BY CASE p_sort WHEN 'distance' THEN t.distance WHEN 'coin' THEN t.coupon_coin ELSE 0 END,
             CASE WHEN p_sort IN ('distance', 'coin') THEN 0 ELSE t.coupon_master_idx END DESC, t.coupon_master_idx
    LIMIT v_offset, 10;
    DROP TEMPORARY TABLE Tmp_Coupon;
END //

CREATE PROCEDURE Usp_Web_Get_Coupon_Detail(IN p_coupon_master_idx INT)
BEGIN
    SELECT m.*, s.shop_name, s.addr, s.tel FROM Coupon_Master m JOIN Shopinfo s ON s.shop_idx = m.shop_idx
    WHERE m.coupon_master_idx = p_coupon_master_idx;
END //

CREATE PROCEDURE Usp_Web_Get_MyCoupon_Detail(IN p_coupon_idx INT)
BEGIN
    SELECT c.coupon_idx, c.u_idx, c.use_yn, c.use_date, c.expire_date, c.regdate, m.coupon_master_idx, m.coupon_name, m.coupon_category,
           m.coupon_desc, m.coupon_image, s.shop_idx, s.shop_name
    FROM User_Coupon c JOIN Coupon_Master m ON m.coupon_master_idx = c.coupon_master_idx JOIN Shopinfo s ON s.shop_idx = m.shop_idx
    WHERE c.coupon_idx = p_coupon_idx;
END //

CREATE PROCEDURE Usp_Web_Set_Coupon_Exchange(IN p_u_idx INT, IN p_coupon_master_idx INT, OUT p_resultCode INT, OUT p_coupon_idx INT)
proc: BEGIN
    DECLARE v_coin INT;
    DECLARE v_shop INT;
    DECLARE v_days INT;
    DECLARE v_total INT;
    SET p_coupon_idx = 0;
    SELECT m.coupon_coin, m.shop_idx, m.use_days INTO v_coin, v_shop, v_days FROM Coupon_Master m
    WHERE m.coupon_master_idx = p_coupon_master_idx AND NOW() BETWEEN m.start_date AND m.end_date;
    IF v_coin IS NULL THEN SET p_resultCode = -10000; LEAVE proc; END IF;
    CALL Sp_Coin_Spend(p_u_idx, v_shop, 'coupon', v_coin, p_resultCode, v_total);
    IF p_resultCode = 1 THEN
        INSERT INTO User_Coupon (u_idx, coupon_master_idx, expire_date) VALUES (p_u_idx, p_coupon_master_idx, NOW() + INTERVAL v_days DAY);
        SET p_coupon_idx = LAST_INSERT_ID();
    END IF;
END //

-- Uses the user's coupon at its own shop, once and before it expires; p_refusal is the code for a
-- shop that was not named rightly, else 0. Returns the coupon's row.
CREATE PROCEDURE Sp_Coupon_Use(IN p_u_idx INT, IN p_coupon_idx INT, IN p_shop_idx INT, IN p_refusal INT, OUT p_resultCode INT)
BEGIN
    IF p_refusal <> 0 THEN
        SET p_resultCode = p_refusal;
    ELSEIF NOT EXISTS (SELECT 1 FROM User_Coupon c JOIN Coupon_Master m ON m.coupon_master_idx = c.coupon_master_idx
                       WHERE c.coupon_idx = p_coupon_idx AND c.u_idx = p_u_idx AND m.shop_idx = p_shop_idx
                         AND c.use_yn = 'N' AND c.del_yn = 'N' AND c.expire_date > NOW()) THEN
        SET p_resultCode = -70001;
    ELSE
        UPDATE User_Coupon c SET c.use_yn = 'Y', c.use_date = NOW() WHERE c.coupon_idx = p_coupon_idx;
        SET p_resultCode = 1;
    END IF;
    CALL Usp_Web_Get_MyCoupon_Detail(p_coupon_idx);
END //

CREATE PROCEDURE Usp_Web_Set_Coupon_Use_Password(IN p_u_idx INT, IN p_coupon_idx INT, IN p_shop_idx INT, IN p_pwd VARCHAR(20), OUT p_resultCode INT)
BEGIN
    CALL Sp_Coupon_Use(p_u_idx, p_coupon_idx, p_shop_idx,
        IF(EXISTS (SELECT 1 FROM Shopinfo s WHERE s.shop_idx = p_shop_idx AND s.shop_password = p_pwd), 0, -70005), p_resultCode);
END //

CREATE PROCEDURE Usp_Web_Set_Coupon_Use_Beacon(IN p_u_idx INT, IN p_coupon_idx INT, IN p_shop_idx INT, IN p_beacon_uuid VARCHAR(50),
    IN p_beacon_major VARCHAR(10), IN p_beacon_minor VARCHAR(10), OUT p_resultCode INT)
BEGIN
    DECLARE v_shop INT DEFAULT (SELECT b.shop_idx FROM Beacon b WHERE b.beacon_uuid = p_beacon_uuid AND b.major = p_beacon_major AND b.minor = p_beacon_minor);
    CALL Sp_Coupon_Use(p_u_idx, p_coupon_idx, p_shop_idx, CASE WHEN v_shop IS NULL THEN -60000 WHEN v_shop <> p_shop_idx THEN -70001 ELSE 0 END, p_resultCode);
END //

-- The user's coupons, of one category or ('') all.
CREATE PROCEDURE Usp_Web_Get_MyCoupon_List(IN p_u_idx INT, IN p_category VARCHAR(20), IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM User_Coupon c JOIN Coupon_Master m ON m.coupon_master_idx = c.coupon_master_idx
    WHERE c.u_idx = p_u_idx AND c.del_yn = 'N' AND (IFNULL(p_category, '') = '' OR m.coupon_category = p_category);
    SELECT c.coupon_idx, c.use_yn, c.use_date, c.expire_date, c.regdate, m.coupon_master_idx, m.coupon_name, m.coupon_category, m.coupon_image, s.shop_idx, s.shop_name
    FROM User_Coupon c JOIN Coupon_Master m ON m.coupon_master_idx = c.coupon_master_idx JOIN Shopinfo s ON s.shop_idx = m.shop_idx
    WHERE c.u_idx = p_u_idx AND c.del_yn = 'N' AND (IFNULL(p_category, '') = '' OR m.coupon_category = p_category)
    ORDER BY c.use_yn, c.coupon_idx DESC LIMIT v_offset, 10;
END //

-- Clears the user's used and expired coupons from the list.
CREATE PROCEDURE Usp_Web_Set_MyCoupon_Delete(IN p_u_idx INT, OUT p_resultCode INT)
BEGIN
    UPDATE User_Coupon c SET c.del_yn = 'Y' WHERE c.u_idx = p_u_idx AND (c.use_yn = 'Y' OR c.expire_date <= NOW());
    SET p_resultCode = 1;
END //

-- ---------------------------------------------------------------- donations

CREATE VIEW View_Donation AS
SELECT d.*, IFNULL(SUM(h.coin), 0) AS total_coin, COUNT(DISTINCT h.u_idx) AS donor_count
FROM Donation d LEFT JOIN Donation_History h ON h.d_idx = d.d_idx
GROUP BY d.d_idx //

CREATE PROCEDURE Usp_Web_Get_Donation_list(IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM Donation d;
    SELECT v.* FROM View_Donation v ORDER BY v.d_status = 'Y' DESC, v.d_idx DESC LIMIT v_offset, 10;
END //

CREATE PROCEDURE Usp_Web_Get_Donation_detail(IN p_d_idx INT)
BEGIN
    SELECT v.* FROM View_Donation v WHERE v.d_idx = p_d_idx;
END //

-- The user gives coins to an open donation; returns the donation's row.
CREATE PROCEDURE Usp_Web_Set_Donation_Use(IN p_u_idx INT, IN p_d_idx INT, IN p_coin INT, OUT p_resultCode INT)
BEGIN
    DECLARE v_total INT;
    IF NOT EXISTS (SELECT 1 FROM Donation d WHERE d.d_idx = p_d_idx AND d.d_status = 'Y' AND NOW() BETWEEN d.start_date AND d.end_date) THEN
        SET p_resultCode = -90000;
    ELSE
        CALL Sp_Coin_Spend(p_u_idx, NULL, 'donation', p_coin, p_resultCode, v_total);
        IF p_resultCode = 1 THEN
            INSERT INTO Donation_History (d_idx, u_idx, coin) VALUES (p_d_idx, p_u_idx, p_coin);
        END IF;
    END IF;
    CALL Usp_Web_Get_Donation_detail(p_d_idx);
END //

-- The gifts to one donation, the givers' phones masked.
CREATE PROCEDURE Usp_Web_Get_Donation_History(IN p_d_idx INT, IN p_page INT, OUT p_totalPage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalPage FROM Donation_History h WHERE h.d_idx = p_d_idx;
    SELECT h.history_idx, h.coin, h.regdate, CONCAT(LEFT(IFNULL(u.phone, ''), 3), '****', RIGHT(IFNULL(u.phone, ''), 4)) AS phone
    FROM Donation_History h LEFT JOIN Userinfo u ON u.u_idx = h.u_idx
    WHERE h.d_idx = p_d_idx ORDER BY h.history_idx DESC LIMIT v_offset, 10;
END //

-- ---------------------------------------------------------------- history

CREATE PROCEDURE Usp_Web_Get_History_min_List(IN p_u_idx INT, IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM History_Min h WHERE h.u_idx = p_u_idx AND h.del_yn = 'N';
    SELECT h.history_idx, h.shop_idx, s.shop_name, h.setMin, h.regdate FROM History_Min h JOIN Shopinfo s ON s.shop_idx = h.shop_idx
    WHERE h.u_idx = p_u_idx AND h.del_yn = 'N' ORDER BY h.history_idx DESC LIMIT v_offset, 10;
END //

-- The user's gifts; SumCoin counts every coin the user has given.
CREATE PROCEDURE Usp_Web_Get_History_Donation_List(IN p_u_idx INT, IN p_page INT, OUT p_totalpage INT, OUT p_SumCoin INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(SUM(h.del_yn = 'N') / 10), IFNULL(SUM(h.coin), 0) INTO p_totalpage, p_SumCoin FROM Donation_History h WHERE h.u_idx = p_u_idx;
    SET p_totalpage = IFNULL(p_totalpage, 0);
    SELECT h.history_idx, h.d_idx, d.d_title, h.coin, h.regdate FROM Donation_History h JOIN Donation d ON d.d_idx = h.d_idx
    WHERE h.u_idx = p_u_idx AND h.del_yn = 'N' ORDER BY h.history_idx DESC LIMIT v_offset, 10;
END //

-- The user's coupons as history, their ids being the coupons' ids.
CREATE PROCEDURE Usp_Web_Get_History_Coupon_List(IN p_u_idx INT, IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM User_Coupon c WHERE c.u_idx = p_u_idx AND c.history_del_yn = 'N';
    SELECT c.coupon_idx AS history_idx, m.coupon_name, s.shop_name, m.coupon_coin, c.use_yn, c.use_date, c.regdate
    FROM User_Coupon c JOIN Coupon_Master m ON m.coupon_master_idx = c.coupon_master_idx JOIN Shopinfo s ON s.shop_idx = m.shop_idx
    WHERE c.u_idx = p_u_idx AND c.history_del_yn = 'N' ORDER BY c.coupon_idx DESC LIMIT v_offset, 10;
END //

CREATE PROCEDURE Usp_Web_Get_History_Coin_List(IN p_u_idx INT, IN p_page INT, OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM History_Coin h WHERE h.u_idx = p_u_idx AND h.del_yn = 'N';
    SELECT h.history_idx, h.history_type, h.shop_idx, s.shop_name, h.min, h.coin, h.total_coin, h.regdate
    FROM History_Coin h LEFT JOIN Shopinfo s ON s.shop_idx = h.shop_idx
    WHERE h.u_idx = p_u_idx AND h.del_yn = 'N' ORDER BY h.history_idx DESC LIMIT v_offset, 10;
END //

-- The deletes hide the user's rows named in p_history_idx, a comma-separated list of ids;
-- -10000 when none of them is the user's.
CREATE PROCEDURE Usp_Web_Set_History_Coin_Delete(IN p_u_idx INT, IN p_history_idx VARCHAR(4000), OUT p_resultCode INT)
BEGIN
    UPDATE History_Coin h SET h.del_yn = 'Y' WHERE h.u_idx = p_u_idx AND FIND_IN_SET(h.history_idx, REPLACE(p_history_idx, ' ', ''));
    SET p_resultCode = IF(ROW_COUNT() > 0, 1, -10000);
END //

CREATE PROCEDURE Usp_Web_Set_History_Min_Delete(IN p_u_idx INT, IN p_history_idx VARCHAR(4000), OUT p_resultCode INT)
BEGIN
    UPDATE History_Min h SET h.del_yn = 'Y' WHERE h.u_idx = p_u_idx AND FIND_IN_SET(h.history_idx, REPLACE(p_history_idx, ' ', ''));
    SET p_resultCode = IF(ROW_COUNT() > 0, 1, -10000);
END //

CREATE PROCEDURE Usp_Web_Set_History_Donation_Delete(IN p_u_idx INT, IN p_history_idx VARCHAR(4000), OUT p_resultCode INT)
BEGIN
    UPDATE Donation_History h SET h.del_yn = 'Y' WHERE h.u_idx = p_u_idx AND FIND_IN_SET(h.history_idx, REPLACE(p_history_idx, ' ', ''));
    SET p_resultCode = IF(ROW_COUNT() > 0, 1, -10000);
END //

CREATE PROCEDURE Usp_Web_Set_History_Coupon_Delete(IN p_u_idx INT, IN p_history_idx VARCHAR(4000), OUT p_resultCode INT)
BEGIN
    UPDATE User_Coupon c SET c.history_del_yn = 'Y' WHERE c.u_idx = p_u_idx AND FIND_IN_SET(c.coupon_idx, REPLACE(p_history_idx, ' ', ''));
    SET p_resultCode = IF(ROW_COUNT() > 0, 1, -10000);
END //

-- ---------------------------------------------------------------- shops, bookmarks, reviews

-- Shops with the distance from the user's position, whether the user bookmarked them, and their
-- reviews' count and average grade.
CREATE PROCEDURE Sp_Shop_Rows(IN p_latitude VARCHAR(20), IN p_longitude VARCHAR(20), IN p_u_idx INT)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE Tmp_Shop AS
    SELECT s.shop_idx, s.shop_name, s.shop_category, s.shop_type, s.shop_logo, s.addr, s.tel, s.latitude, s.longitude, s.coin_rate,
           s.shop_status, s.shop_desc, Fn_Distance(p_latitude, p_longitude, s.latitude, s.longitude) AS distance,
           IF(b.u_idx IS NULL, 'N', 'Y') AS bookmark_yn, b.regdate AS bookmark_date,
           (SELECT COUNT(*) FROM Shop_Review r WHERE r.shop_idx = s.shop_idx AND r.del_yn = 'N') AS review_cnt,
           (SELECT IFNULL(ROUND(AVG(r.grade)), 0) FROM Shop_Review r WHERE r.shop_idx = s.shop_idx AND r.del_yn = 'N') AS grade_avg
    FROM Shopinfo s LEFT JOIN Shop_Bookmark b ON b.shop_idx = s.shop_idx AND b.u_idx = p_u_idx;
END //

-- sort: distance (from the search position when one is given, else the user's), name, or newest.
CREATE PROCEDURE Usp_Web_Get_Shopinfo_list(IN p_latitude VARCHAR(20), IN p_longitude VARCHAR(20), IN p_search_latitude VARCHAR(20),
    IN p_search_longitude VARCHAR(20), IN p_u_idx INT, IN p_page INT, IN p_shop_category VARCHAR(20), IN p_searchText VARCHAR(100),
    IN p_sort VARCHAR(10), IN p_shop_type VARCHAR(20), OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    DECLARE v_search BOOLEAN DEFAULT IFNULL(p_search_latitude, '') <> '' AND IFNULL(p_search_longitude, '') <> '';
    CALL Sp_Shop_Rows(p_latitude, p_longitude, p_u_idx);
    DELETE FROM Tmp_Shop WHERE (IFNULL(p_shop_category, '') <> '' AND shop_category <> p_shop_category)
        OR (IFNULL(p_shop_type, '') <> '' AND shop_type <> p_shop_type)
        OR (IFNULL(p_searchText, '') <> '' AND shop_name NOT LIKE CONCAT('%', p_searchText, '%') AND addr NOT LIKE CONCAT('%', p_searchText, '%'));
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM Tmp_Shop;
    SELECT t.* FROM Tmp_Shop t
    ORDER BY CASE WHEN p_sort = 'distance' THEN
                 IF(v_search, Fn_Distance(p_search_latitude, p_search_longitude, t.latitude, t.longitude), t.distance) END,
             CASE WHEN p_sort = 'name' THEN t.shop_name END,
             CASE WHEN p_sort NOT IN ('distance', 'name') THEN t.shop_idx END DESC, t.shop_idx
    LIMIT v_offset, 10;
    DROP TEMPORARY TABLE Tmp_Shop;
END //

CREATE PROCEDURE Usp_Web_Get_Shopinfo_View(IN p_u_idx INT, IN p_latitude VARCHAR(20), IN p_longitude VARCHAR(20), IN p_shop_idx INT)
BEGIN
    CALL Sp_Shop_Rows(p_latitude, p_longitude, p_u_idx);
    SELECT t.*, IFNULL((SELECT us.min FROM User_Shop us WHERE us.u_idx = p_u_idx AND us.shop_idx = t.shop_idx), 0) AS user_min
    FROM Tmp_Shop t WHERE t.shop_idx = p_shop_idx;
    DROP TEMPORARY TABLE Tmp_Shop;
END //

-- The shop, then its coupons on sale, then its three newest reviews.
CREATE PROCEDURE Usp_Web_Get_Shopinfo_Detail(IN p_u_idx INT, IN p_User_latitude VARCHAR(20), IN p_User_longitude VARCHAR(20), IN p_shop_idx INT)
BEGIN
    CALL Usp_Web_Get_Shopinfo_View(p_u_idx, p_User_latitude, p_User_longitude, p_shop_idx);
    SELECT m.coupon_master_idx, m.coupon_name, m.coupon_category, m.coupon_coin, m.coupon_image, m.end_date
    FROM Coupon_Master m WHERE m.shop_idx = p_shop_idx AND NOW() BETWEEN m.start_date AND m.end_date ORDER BY m.coupon_coin;
    SELECT r.review_idx, r.u_idx, r.review_contents, r.grade, r.review_image, r.regdate
    FROM Shop_Review r WHERE r.shop_idx = p_shop_idx AND r.del_yn = 'N' ORDER BY r.review_idx DESC LIMIT 3;
END //

CREATE PROCEDURE Usp_Web_Get_ShopInfo_SameCategory_List(IN p_User_latitude VARCHAR(20), IN p_User_longitude VARCHAR(20), IN p_u_idx INT,
    IN p_shop_category VARCHAR(20))
BEGIN
    CALL Sp_Shop_Rows(p_User_latitude, p_User_longitude, p_u_idx);
    SELECT t.* FROM Tmp_Shop t WHERE t.shop_category = p_shop_category AND t.shop_status = 'Y' ORDER BY t.distance, t.shop_idx LIMIT 10;
    DROP TEMPORARY TABLE Tmp_Shop;
END //

-- The user's bookmarked shops; sort distance, name, or newest bookmark.
CREATE PROCEDURE Usp_Web_Get_ShopBookmark_List(IN p_latitude VARCHAR(20), IN p_longitude VARCHAR(20), IN p_u_idx INT, IN p_page INT,
    IN p_searchText VARCHAR(100), IN p_sort VARCHAR(10), OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    CALL Sp_Shop_Rows(p_latitude, p_longitude, p_u_idx);
    DELETE FROM Tmp_Shop WHERE bookmark_yn = 'N'
        OR (IFNULL(p_searchText, '') <> '' AND shop_name NOT LIKE CONCAT('%', p_searchText, '%') AND addr NOT LIKE CONCAT('%', p_searchText, '%'));
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM Tmp_Shop;
    SELECT t.* FROM Tmp_Shop t
    ORDER BY CASE WHEN p_sort = 'distance' THEN t.distance END, CASE WHEN p_sort = 'name' THEN t.shop_name END,
             CASE WHEN p_sort NOT IN ('distance', 'name') THEN t.bookmark_date END DESC, t.shop_idx
    LIMIT v_offset, 10;
    DROP TEMPORARY TABLE Tmp_Shop;
END //

CREATE PROCEDURE Usp_Web_Set_ShopBookmark_Insert(IN p_u_idx INT, IN p_shop_idx INT, OUT p_resultCode INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Userinfo u WHERE u.u_idx = p_u_idx AND u.u_status IN (0, 1)) THEN
        SET p_resultCode = -40000;
    ELSEIF NOT EXISTS (SELECT 1 FROM Shopinfo s WHERE s.shop_idx = p_shop_idx) THEN
        SET p_resultCode = -10000;
    ELSE
        INSERT IGNORE INTO Shop_Bookmark (u_idx, shop_idx) VALUES (p_u_idx, p_shop_idx);
        SET p_resultCode = 1;
    END IF;
END //

-- Removes the bookmarks of the shops in p_shop_idx, a comma-separated list of ids.
CREATE PROCEDURE Usp_Web_Set_ShopBookmark_Delete(IN p_u_idx INT, IN p_shop_idx VARCHAR(4000), OUT p_resultCode INT)
BEGIN
    DELETE FROM Shop_Bookmark WHERE u_idx = p_u_idx AND FIND_IN_SET(shop_idx, REPLACE(p_shop_idx, ' ', ''));
    SET p_resultCode = IF(ROW_COUNT() > 0, 1, -10000);
END //

CREATE PROCEDURE Usp_Web_Get_ShopReview_List(IN p_shop_idx INT, IN p_page INT, OUT p_TotalPage INT, OUT p_Avg INT, OUT p_tcnt INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT COUNT(*), CEIL(COUNT(*) / 10), IFNULL(ROUND(AVG(r.grade)), 0) INTO p_tcnt, p_TotalPage, p_Avg
    FROM Shop_Review r WHERE r.shop_idx = p_shop_idx AND r.del_yn = 'N';
    SELECT r.review_idx, r.u_idx, CONCAT(LEFT(IFNULL(u.phone, ''), 3), '****', RIGHT(IFNULL(u.phone, ''), 4)) AS phone,
           r.review_contents, r.grade, r.review_image, r.regdate,
           (SELECT COUNT(*) FROM Shop_Review_Report p WHERE p.review_idx = r.review_idx) AS report_cnt
    FROM Shop_Review r LEFT JOIN Userinfo u ON u.u_idx = r.u_idx
    WHERE r.shop_idx = p_shop_idx AND r.del_yn = 'N' ORDER BY r.review_idx DESC LIMIT v_offset, 10;
END //

-- A user may review a shop once visited, and once only.
CREATE FUNCTION Fn_Review_Code(p_u_idx INT, p_shop_idx INT) RETURNS INT READS SQL DATA
BEGIN
    RETURN IF(EXISTS (SELECT 1 FROM Shop_Check c WHERE c.u_idx = p_u_idx AND c.shop_idx = p_shop_idx)
              AND NOT EXISTS (SELECT 1 FROM Shop_Review r WHERE r.u_idx = p_u_idx AND r.shop_idx = p_shop_idx AND r.del_yn = 'N'), 1, -40009);
END //

CREATE PROCEDURE Usp_Web_Get_ShopReview_Check(IN p_u_idx INT, IN p_shop_idx INT, OUT p_resultCode INT)
BEGIN
    SET p_resultCode = Fn_Review_Code(p_u_idx, p_shop_idx);
END //

CREATE PROCEDURE Usp_Web_Set_ShopReview_Insert(IN p_shop_idx INT, IN p_u_idx INT, IN p_review_contents VARCHAR(2000), IN p_grade INT,
    IN p_review_image VARCHAR(200), OUT p_resultCode INT)
BEGIN
    SET p_resultCode = Fn_Review_Code(p_u_idx, p_shop_idx);
    IF p_resultCode = 1 AND (p_grade NOT BETWEEN 1 AND 5 OR IFNULL(p_review_contents, '') = '') THEN SET p_resultCode = -10000; END IF;
    IF p_resultCode = 1 THEN
        INSERT INTO Shop_Review (shop_idx, u_idx, review_contents, grade, review_image) VALUES (p_shop_idx, p_u_idx, p_review_contents, p_grade, p_review_image);
    END IF;
END //

-- One report a user for a review (-10001 for a second one); ReportCnt is the review's reports.
CREATE PROCEDURE Usp_Web_Set_ShopReviewReport_Insert(IN p_review_idx INT, IN p_u_idx INT, IN p_reason_category VARCHAR(20),
    IN p_reason_contents VARCHAR(1000), OUT p_resultCode INT, OUT p_ReportCnt INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Shop_Review r WHERE r.review_idx = p_review_idx AND r.del_yn = 'N') THEN
        SET p_resultCode = -10000;
    ELSEIF EXISTS (SELECT 1 FROM Shop_Review_Report p WHERE p.review_idx = p_review_idx AND p.u_idx = p_u_idx) THEN
        SET p_resultCode = -10001;
    ELSE
        INSERT INTO Shop_Review_Report (review_idx, u_idx, reason_category, reason_contents) VALUES (p_review_idx, p_u_idx, p_reason_category, p_reason_contents);
        SET p_resultCode = 1;
    END IF;
    SELECT COUNT(*) INTO p_ReportCnt FROM Shop_Review_Report p WHERE p.review_idx = p_review_idx;
END //

CREATE PROCEDURE Usp_Web_Set_ShopReview_Delete(IN p_shop_idx INT, IN p_u_idx INT, IN p_review_idx INT, OUT p_resultCode INT)
BEGIN
    UPDATE Shop_Review r SET r.del_yn = 'Y' WHERE r.review_idx = p_review_idx AND r.shop_idx = p_shop_idx AND r.u_idx = p_u_idx AND r.del_yn = 'N';
    SET p_resultCode = IF(ROW_COUNT() > 0, 1, -90001);
END //

-- ---------------------------------------------------------------- boards

CREATE PROCEDURE usp_Web_Get_Board_List(IN p_board_master_idx INT, IN p_page INT, IN p_searchText VARCHAR(100), OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM Board b
    WHERE b.board_master_idx = p_board_master_idx AND (IFNULL(p_searchText, '') = '' OR b.title LIKE CONCAT('%', p_searchText, '%') OR b.contents LIKE CONCAT('%', p_searchText, '%'));
    SELECT b.board_idx, b.board_master_idx, b.title, b.contents, b.regdate FROM Board b
    WHERE b.board_master_idx = p_board_master_idx AND (IFNULL(p_searchText, '') = '' OR b.title LIKE CONCAT('%', p_searchText, '%') OR b.contents LIKE CONCAT('%', p_searchText, '%'))
    ORDER BY b.regdate DESC, b.board_idx DESC LIMIT v_offset, 10;
END //

CREATE PROCEDURE usp_Web_Get_FAQ_List(IN p_faq_category VARCHAR(20), IN p_page INT, IN p_searchText VARCHAR(100), OUT p_totalpage INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_page, 1) - 1) * 10;
    SELECT CEIL(COUNT(*) / 10) INTO p_totalpage FROM FAQ f
    WHERE (IFNULL(p_faq_category, '') = '' OR f.faq_category = p_faq_category)
      AND (IFNULL(p_searchText, '') = '' OR f.question LIKE CONCAT('%', p_searchText, '%') OR f.answer LIKE CONCAT('%', p_searchText, '%'));
    SELECT f.faq_idx, f.faq_category, f.question, f.answer FROM FAQ f
    WHERE (IFNULL(p_faq_category, '') = '' OR f.faq_category = p_faq_category)
      AND (IFNULL(p_searchText, '') = '' OR f.question LIKE CONCAT('%', p_searchText, '%') OR f.answer LIKE CONCAT('%', p_searchText, '%'))
    ORDER BY f.faq_idx LIMIT v_offset, 10;
END //

DELIMITER ;
