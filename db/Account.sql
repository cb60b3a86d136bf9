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

DELIMITER ;
